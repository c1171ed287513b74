namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 文件监听变更事件的处理委托
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">文件监听事件参数</param>
    public delegate void FileListenerChangeHandler(object sender, FileListenerEventArgs e);
}
