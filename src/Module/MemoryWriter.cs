/*
 * Makes the signed-in uid and token readable by any process that opens the same named 1024-byte
 * memory-mapped file. WriteLoginData opens or creates the mapping under a lock and serializes both
 * values as a JSON object. It writes the UTF-8 bytes from offset 8. ClearMemoryMappedFile disposes
 * the view and the mapping when the user signs out.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using LorroRix.Common;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;

namespace LorroRix.Module
{
    /// <summary>
    /// 内存映射文件管理器
    /// </summary>
    public class MemoryWriter
    {
        private static readonly object _lockObj = new object();//作为多线程处理一些内容时的共享资源

        private const string MapFileName = "LorroRixMemoryMappedFile"; //内存映射文件名称
        private const int MapFileSize = 1024;  //内存映射文件大小

        //如果这两个变量是方法的参数，会导致反复创建文件和销毁
        static MemoryMappedFile mmf = null;//内存映射文件对象
        /// <summary>
        /// A named mapping exists only while some handle to it stays open, so keeping these static
        /// keeps the shared data available after WriteLoginData returns.
        /// </summary>
        static MemoryMappedViewAccessor accessor = null;//内存映射文件的视图
        /// <summary>
        /// 将格式化前的 JSON 字符串写入内存映射文件
        /// </summary>
        public static void WriteLoginData(long uid, string token)
        {
            lock (_lockObj)
            {
                try
                {
                    mmf = MemoryMappedFile.CreateOrOpen(MapFileName, MapFileSize);
                    if (mmf != null)
                    {
                        // Bytes 0 to 7 are left as they were and the JSON starts at offset 8, so
                        // at most 1016 bytes fit. A longer payload makes WriteArray throw, and the
                        // catch below logs it.
                        accessor = mmf.CreateViewAccessor(0, MapFileSize); //创建封装部分映射内存的视图，偏移量从文件头开始
                        if (accessor != null)
                        {
                            //创建json对象
                            JsonObject jsonWriteMsg = new JsonObject {
                                {"uid",uid},
                                {"token",token}
                            };
                            //JsonObject转json字符串
                            string jsonData = JsonSerializer.Serialize(jsonWriteMsg);
                            //json字符串转byte数组
                            byte[] bytes = Encoding.UTF8.GetBytes(jsonData);
                            //byte数组写入内存映射文件
                            accessor.WriteArray(8, bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    WriteLog.Write("MemoryWriter.WriteLoginData", e);
                }
            }
        }

        /// <summary>
        /// 用户退出释放内存映射文件资源
        /// </summary>
        public static void ClearMemoryMappedFile()
        {
            if (accessor != null)
            {
                accessor.Dispose();
            }
            if (mmf != null)
            {
                mmf.Dispose();
            }
        }

    }

}
