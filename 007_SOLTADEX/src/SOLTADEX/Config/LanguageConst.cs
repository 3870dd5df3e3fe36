namespace SOLTADEX.Config
{
    /// <summary>
    /// The message texts ImageConvertManager shows and logs. The texts are not in the tree, so each
    /// one is its own key; ConvertFailedWithStr keeps its two slots (file name, reason).
    /// </summary>
    public static class LanguageConst
    {
        public static string FileNotExist => nameof(FileNotExist);

        public static string ConvertFileTypeNotSupport => nameof(ConvertFileTypeNotSupport);

        public static string PleaseWaiting => nameof(PleaseWaiting);

        public static string ErrorInConvert => nameof(ErrorInConvert);

        public static string ConvertFailedWithStr => nameof(ConvertFailedWithStr) + " {0}: {1}";

        public static string ConvertFailed => nameof(ConvertFailed);

        public static string ConvertCompleted => nameof(ConvertCompleted);
    }
}
