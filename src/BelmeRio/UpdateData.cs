/*
 * Plain data holders for hot updating. UpdateInfo pairs an UpdateState with a message. DownData
 * describes one file to fetch and where to save it, and DownDatas groups such files with their
 * list text and source.
 */
using System.Collections.Generic;

namespace BelmeRio
{
    /// <summary>
    /// 热更信息
    /// </summary>
    public class UpdateInfo
    {
        //更新状态
        public UpdateState state;
        //消息
        public string message;

        /*------------------------初始化------------------------*/

        public UpdateInfo(UpdateState state)
        {
            this.state = state;
            // With no message given, it defaults to an empty string rather than null.
            this.message = string.Empty;
        }

        public UpdateInfo(UpdateState state, string message)
        {
            this.state = state;
            this.message = message;
        }
    }

    /// <summary>
    /// 下载信息
    /// </summary>
    public class DownData
    {
        public string urlfile;      //文件名称
        public string localfile;    //保存到本地文件名称
        public long size;           //文件大小
    }

    public class DownDatas
    {
        public List<DownData> list;     //文件列表
        public string filetext;         //文件下载列表
        public string srcFile;          //文件包来源
    }
}
