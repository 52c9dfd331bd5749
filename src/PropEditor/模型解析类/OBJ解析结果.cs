using System.Collections.Generic;
using UnityEngine;

namespace PropEditor.模型解析类
{
    /// <summary>
    /// OBJ解析结果
    /// </summary>
    public class OBJ解析结果
    {
        /// <summary>
        /// 网格列表
        /// </summary>
        public List<网格数据> 网格列表 { get; set; } = new List<网格数据>();
        
        /// <summary>
        /// 材质字典
        /// </summary>
        public Dictionary<string, Material> 材质字典 { get; set; } = new Dictionary<string, Material>();
        
        /// <summary>
        /// 游戏物体（包含所有子物体的父物体）
        /// </summary>
        public GameObject 游戏物体 { get; set; }
        
        /// <summary>
        /// 顶点总数
        /// </summary>
        public int 顶点总数 { get; set; }
        
        /// <summary>
        /// 三角面总数
        /// </summary>
        public int 三角面总数 { get; set; }
        
        /// <summary>
        /// 模型名称
        /// </summary>
        public string 模型名称 { get; set; }
    }
    
    /// <summary>
    /// 网格数据
    /// </summary>
    public class 网格数据
    {
        /// <summary>
        /// 网格
        /// </summary>
        public Mesh 网格 { get; set; }
        
        /// <summary>
        /// 材质
        /// </summary>
        public Material 材质 { get; set; }
        
        /// <summary>
        /// 顶点数量
        /// </summary>
        public int 顶点数量 => 网格?.vertexCount ?? 0;
        
        /// <summary>
        /// 三角面数量
        /// </summary>
        public int 三角面数量 => 网格?.triangles.Length / 3 ?? 0;
        
        /// <summary>
        /// 网格名称
        /// </summary>
        public string 网格名称 { get; set; }
    }
}
