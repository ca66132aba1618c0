namespace ELVATIA.Data.Schema
{
    /// <summary>
    /// 定义类型种类：基础类型，派生类型
    /// </summary>
    public enum DimensionEnum
    {
        /// <summary>
        /// Values start at 1, so a zero default names no member.
        /// </summary>
        basic = 1,        //基本维度1
        compound = 2        //派生维度2
    }
}
