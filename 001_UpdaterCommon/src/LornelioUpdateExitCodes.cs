namespace UpdaterCommon
{
    /// <summary>
    /// Process exit codes reported by the updater; 0 means success.
    /// </summary>
    public enum LornelioUpdateExitCodes
    {
        /// <summary>Успешно завершилась обновление системы.</summary>
        Success = 0,

        /// <summary>Некорректный аргумент переданный при вызове программы.</summary>
        UnknownProblem = 1,

        /// <summary>Превышено время ожидания процесса, пытающегося получить доступ к файлам обновления.</summary>
        ExitProcessWaitTimeExpired = 2,

        /// <summary>Ошибка при копировании файлов обновления в директорию установки.</summary>
        CopyError = 3,

        /// <summary>Ошибка при запуске программы сервера.</summary>
        LaunchProgrammError = 4,

        /// <summary>Файлы новой и старой версии программ заняты другим процессом.</summary>
        FilesBlocked = 5,

        /// <summary>Установщик не найден.</summary>
        InstallerNotFound = 6,

        /// <summary>Ошибка при обработке файлов обновления.</summary>
        UnknownPrepareWorkError = 7,

        /// <summary>Внутренняя ошибка при выполнении работ в процессе обновления.</summary>
        UnknownWorkError = 8,

        /// <summary>Ошибка при завершении работ процесса обновления.</summary>
        UnknownAfterWorkError = 9,

        /// <summary>Ошибка при резервном копировании старой версии системы.</summary>
        BackupFailed = 10,

        /// <summary>Ошибка при запуске установщика.</summary>
        InstallerFailed = 11,

        /// <summary>Файл автоопределения порта не существует.</summary>
        PortFileNotExist = 12,

        /// <summary>Файлы обновления для корректного бакапа системы не найдены.</summary>
        UpdaterForBackupNotFound = 13,

        /// <summary>Неизвестная ошибка процесса бакапа.</summary>
        BackupUnknownError = 14,

        /// <summary>Компонент не установлен.</summary>
        ApplicationNotInstalled = 15,

        /// <summary>Ошибка при удалении старая резервной копии системы.</summary>
        RemoveOldBackupError = 16,

        /// <summary>Ошибка при попытке откатить систему из резервной копии.</summary>
        RestoreBackupError = 19,

        /// <summary>
        /// Для успешного завершения обновления необходимо перезагрузить сервер.
        /// Во время обновления обновился системный компонет .net framework 
        /// </summary>
        NeedToReboot = 17,

        /// <summary>
        /// ОС сервера не поддерживается для обновленного приложения.
        /// </summary>
        OsVersionNotSupported = 20
    }
}
