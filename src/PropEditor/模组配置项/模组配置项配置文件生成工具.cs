/*
 * Loads and stores the editor settings as JSON in a file next to the executing assembly. Every
 * operation builds its path through 获取配置文件路径, where a null or empty name selects the default file
 * name. 读取或生成配置文件 deserializes an existing file. When the file is missing or unreadable, it writes
 * and returns a fresh default object through 生成默认配置文件 and 保存配置文件.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace PropEditor.模组配置项
{
    public static class 模组配置项配置文件生成工具
    {
        private const string 默认配置文件名 = "服饰编辑器配置.json";
    
        /// <summary>
        /// 获取程序集所在目录
        /// </summary>
        public static string 获取程序集目录()
        {
            // The path comes from the assembly containing this code, not the process working
            // directory.
            string location = Assembly.GetExecutingAssembly().Location;
            return Path.GetDirectoryName(location);
        }
    
        /// <summary>
        /// 获取配置文件完整路径
        /// </summary>
        public static string 获取配置文件路径(string 配置文件名 = null)
        {
            string 目录 = 获取程序集目录();
            // Null and "" both fall back to the default name.
            string 文件名 = string.IsNullOrEmpty(配置文件名) ? 默认配置文件名 : 配置文件名;
            return Path.Combine(目录, 文件名);
        }
    
        /// <summary>
        /// 读取配置文件，如果不存在则生成默认配置
        /// </summary>
        public static 服饰编辑器配置文件 读取或生成配置文件(string 配置文件名 = null)
        {
            string 配置路径 = 获取配置文件路径(配置文件名);
            
            if (File.Exists(配置路径))
            {
                try
                {
                    string json内容 = File.ReadAllText(配置路径);
                    // Members absent from the JSON keep the field initializer values of 服饰编辑器配置文件.
                    服饰编辑器配置文件 配置 = JsonConvert.DeserializeObject<服饰编辑器配置文件>(json内容);
                    System.Console.WriteLine($"成功读取配置文件: {配置路径}");
                    return 配置;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"读取配置文件失败: {ex.Message}");
                    System.Console.WriteLine("将生成新的默认配置文件...");
                    // The unreadable file is overwritten with defaults. If that save fails, its
                    // rethrown exception escapes from this catch block to the caller.
                    return 生成默认配置文件(配置文件名);
                }
            }
            else
            {
                System.Console.WriteLine($"配置文件不存在: {配置路径}");
                System.Console.WriteLine("正在生成默认配置文件...");
                return 生成默认配置文件(配置文件名);
            }
        }
    
        /// <summary>
        /// 生成默认配置文件
        /// </summary>
        public static 服饰编辑器配置文件 生成默认配置文件(string 配置文件名 = null)
        {
            服饰编辑器配置文件 默认配置 = new 服饰编辑器配置文件();
            保存配置文件(默认配置, 配置文件名);
            System.Console.WriteLine($"已生成默认配置文件: {获取配置文件路径(配置文件名)}");
            return 默认配置;
        }
    
        /// <summary>
        /// 保存配置文件
        /// </summary>
        public static void 保存配置文件(服饰编辑器配置文件 配置, string 配置文件名 = null, bool 格式化 = true)
        {
            string 配置路径 = 获取配置文件路径(配置文件名);
            
            try
            {
                string json内容 = JsonConvert.SerializeObject(配置, 
                    格式化 ? Formatting.Indented : Formatting.None);
                // WriteAllText replaces any existing file completely.
                File.WriteAllText(配置路径, json内容);
                System.Console.WriteLine($"配置文件已保存: {配置路径}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"保存配置文件失败: {ex.Message}");
                // Rethrown after logging, so callers see write failures.
                throw;
            }
        }
    
        /// <summary>
        /// 检查配置文件是否存在
        /// </summary>
        public static bool 配置文件是否存在(string 配置文件名 = null)
        {
            string 配置路径 = 获取配置文件路径(配置文件名);
            return File.Exists(配置路径);
        }
    
        /// <summary>
        /// 删除配置文件
        /// </summary>
        public static bool 删除配置文件(string 配置文件名 = null)
        {
            string 配置路径 = 获取配置文件路径(配置文件名);
            
            if (File.Exists(配置路径))
            {
                try
                {
                    File.Delete(配置路径);
                    System.Console.WriteLine($"配置文件已删除: {配置路径}");
                    return true;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"删除配置文件失败: {ex.Message}");
                    return false;
                }
            }
            // False covers both a missing file and a failed deletion.
            return false;
        }
    }
}
