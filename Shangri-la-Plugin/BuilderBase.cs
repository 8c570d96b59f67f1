namespace Shangri_la_Plugin
{
    /// <summary>
    /// Both Build methods return false unless overridden, so a builder that only implements one
    /// reports failure for the other.
    /// </summary>
    public class BuilderBase
    {
         public string Name { get; set; }

        /// <summary>
        /// Extension is held as given; nothing here normalises it.
        /// </summary>
        public string Extension { get; set; }
        /// <summary>
        /// テキストを変換してビルドします
        /// </summary>
        /// <param name="text">テキスト内容</param>
        /// <param name="filename">ビルド先のファイル名</param>
        public virtual bool Build(string text, string filename)
        { return false; }

        /// <summary>
        /// テキストを変換してビルドし、実行します。
        /// </summary>
        /// <param name="text">テキスト内容</param>
        /// <param name="filename">ファイル名</param>
        /// <returns></returns>
        public virtual bool BuildAndRun(string text, string filename)
        {return false; }
    }
}
