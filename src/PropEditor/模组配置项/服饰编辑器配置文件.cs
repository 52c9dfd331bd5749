using Newtonsoft.Json;

namespace PropEditor.模组配置项
{
    /// <summary>
    /// Serialized as JSON by field name, so renaming a field stops old config files from filling it
    /// and resets it to the default.
    /// </summary>
    public class 服饰编辑器配置文件
    {
        /// <summary>
        /// 服饰编辑器延迟加载时间（单位：秒）
        /// </summary>
        public float 延迟加载 = 10f;
        
        /// <summary>
        /// 是否启用调试模式
        /// </summary>
        public bool 启用调试模式 = false;
        
        /// <summary>
        /// 数据存储路径
        /// </summary>
        public string 数据存储路径 = "./Data";
    }
}
