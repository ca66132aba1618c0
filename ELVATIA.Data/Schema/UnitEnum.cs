/*
 * Unit kinds; UnitSerialization writes them as Basic, Primitive and Derivation.
 */
namespace ELVATIA.Data.Schema
{
    /// <summary>
    /// 定义几种常见的计量类型，基本计量，原始计量，派生计量
    /// </summary>
    public enum UnitType
    {
        basic = 1,
        primtive=2,
        dervation=3
    }
}
