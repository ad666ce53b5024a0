namespace Ixnotro.Resources
{
    /// <summary>
    /// リソース用
    /// </summary>
    public class GeneralResources
    {
    }

    /// <summary>
    /// ロケール情報
    /// </summary>
    public class LocaleInfo
    {
        /// <summary>
        /// ロケール
        /// </summary>
        public Defines.Locales Locale { get; }

        /// <summary>
        /// ロケール名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="locale">ロケール</param>
        /// <param name="name">ロケール名</param>
        public LocaleInfo(Defines.Locales locale, string name)
        {
            // Pairs a locale with its display name; ResourceManager gives each name in that
            // language's own script, so the list reads the same whatever language is active.
            this.Locale = locale;
            this.Name = name;
        }
    }
}
