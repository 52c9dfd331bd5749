/*
 * Plain data classes for one garment config: an identifier pair, a base transform, arrays of
 * primitive-mesh and named-model parts each with its own scale, position and rotation, and naming
 * metadata. The save path receives one of these from the builder, and the load path reads it back
 * into editor rows.
 */
using Landfall.TABS.UnitRig;
using UnityEngine;

namespace PropEditor.服饰编辑器配置文件1
{
    /// <summary>
    /// The loader depends on this order, because it maps 柱体 and 胶囊体 to swapped dropdown indices.
    /// </summary>
    public enum 默认网格类型
    {
        立方体,
        球体,
        柱体,
        胶囊体
    }
    
    public class 服饰编辑器服饰数据容器
    {
        // 核心数据结构
        public 服饰包含实例数据 服饰实例数据 = new 服饰包含实例数据();
        public id标识存储类 此服饰id = new id标识存储类();
        
        // 网格数据
        public 服饰包含默认网格实例数据[] 默认网格实例数据;
        /// <summary>
        /// Either part array may be left null; the loader skips arrays that are null or empty.
        /// </summary>
        public 服饰包含自定义网格数据[] 自定义模型实例数据;
        
        // 元数据
        public string 服饰名称 = "";
        public string 服饰所在分类名称 = "";
        /// <summary>
        /// Defaults to the GearType whose underlying value is 3.
        /// </summary>
        public GearType 服饰分类枚举 = (GearType)3;
    }

    public class id标识存储类
    {
        public int Modid = 0;
        public int id = 0;
    }

    public class 服饰包含实例数据
    {
        public id标识存储类 服饰id = new id标识存储类();
        public Vector3 缩放数据 = Vector3.zero;
        public Vector3 位置数据 = Vector3.zero;
        public Vector3 旋转数据 = Vector3.zero;
    }

    public class 服饰包含默认网格实例数据
    {
        public Vector3 缩放数据 = Vector3.zero;
        public Vector3 位置数据 = Vector3.zero;
        public Vector3 旋转数据 = Vector3.zero;
        public 默认网格类型 网格类型 = 默认网格类型.立方体;
    }

    public class 服饰包含自定义网格数据
    {
        public Vector3 缩放数据 = Vector3.zero;
        public Vector3 位置数据 = Vector3.zero;
        public Vector3 旋转数据 = Vector3.zero;
        public string 模型名称 = "";
    }
}
