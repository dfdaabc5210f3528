/*
 * Immutable record of a program's exit code and its captured standard output and standard error
 * text.
 */
namespace UpdaterCommon
{
    public class ProgramResult
    {
        public ProgramResult(int exitCode, string standardOutput, string standardError)
        {
            ExitCode = exitCode;
            Output = standardOutput;
            ErrorOutput = standardError;
        }

        public int ExitCode { get; }
        public string Output { get; }
        public string ErrorOutput { get; }
    }
}
