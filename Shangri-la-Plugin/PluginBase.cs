namespace Shangri_la_Plugin
{
    /// <summary>
    /// プラグインのインターフェース
    /// </summary>
    public class PluginBase
    {
        /// <summary>
        /// プラグインの名前
        /// </summary>
       public  string Name { get; set; }

        /// <summary>
        /// プラグインの概要
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// プラグインの初期化
        /// </summary>
        public virtual void Init() { }

        /// <summary>
        /// メインアプリケーションへの参照
        /// </summary>
        public PluginHost Host { get; set; }

    }
}
