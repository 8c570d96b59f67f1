namespace ZalreRio.CodeAnalysis
{
    /// <summary>
    /// One reported problem; a StackLine of 0 means the problem has no position.
    /// </summary>
    public class ScriptProbrem
    {
        /// <summary>
        /// 警告文
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 警告が出た行
        /// </summary>
        public long StackLine = 0;

        /// <summary>
        /// 警告が出た行内の文字数
        /// </summary>
        public long StackCharCount = 0;
    }
}
