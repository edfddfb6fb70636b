/*
 * Holds an operating system's caption and version as two plain strings.
 */
using System;

namespace LorroRix.Model
{
    /// <summary>
    /// 操作系统信息数据模型
    /// </summary>
    public class ModelOs
    {
        public string Caption { set; get; }
        public string Version { set; get; }
    }
}
