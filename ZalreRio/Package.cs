namespace ZalreRio
{
    /// <summary>
    /// 読み込まれたパッケージ
    /// </summary>
    public class Package
    {
        /// <summary>
        /// スクリプト
        /// </summary>
        public string data;
    }

    /// <summary>
    /// パッケージの情報
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// パッケージ名
        /// </summary>
        public string Name { get; set; }
    }
}
