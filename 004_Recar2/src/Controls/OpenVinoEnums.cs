/*
 * Three enums name the parameters, values and devices for OpenVINO inference settings. None of
 * them gives its members explicit numbers, so the int values count from zero in declaration order.
 * Inserting, removing or reordering a member shifts the numbers of every member after it, which
 * matters to anything that stores or compares them as integers.
 */
namespace Recar2.Controls
{
    public enum OpenVinoParameter : int
    {
        EXCLUSIVE_ASYNC_REQUESTS,
        PERF_COUNT,
        CPU_THREADS_NUM,
        CPU_BIND_THREAD,
        CPU_THROUGHPUT_STREAMS,
        ENFORCE_BF16,
        CONFIG_FILE,
        DUMP_KERNELS,
        TUNING_MODE,
        TUNING_FILE,
        CLDNN_PLUGIN_PRIORITY,
        CLDNN_PLUGIN_THROTTLE,
        CLDNN_GRAPH_DUMPS_DIR,
        CLDNN_SOURCES_DUMPS_DIR,
        GPU_THROUGHPUT_STREAMS,
        MULTI_DEVICE_PRIORITIES,
        GNA_COMPACT_MODE,
        GNA_SCALE_FACTOR,
        GNA_DEVICE_MODE,
        GNA_FIRMWARE_MODEL_IMAGE,
        GNA_PRECISION,
        GNA_LIB_N_THREADS,
    }

    public enum OpenVinoValue : int
    {
        NO,
        YES,
        NUMA,
        CPU_THROUGHPUT_NUMA,
        CPU_THROUGHPUT_AUTO,
        TUNING_DISABLED,
        TUNING_CREATE,
        TUNING_USE_EXISTING,
        GPU_THROUGHPUT_AUTO,
        GNA_AUTO,
        GNA_HW,
        GNA_SW,
        GNA_SW_EXACT,
        GNA_SW_FP32,
    }

    public enum OpenVinoDevice : int
    {
        CPU,
        GPU,
        MULTI,
        GNA
    }
}
