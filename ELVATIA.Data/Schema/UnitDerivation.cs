/*
 * A derived unit built from other units: besides the inherited ID, dimension and localized names
 * it keeps an expression string and a list of component units of any kind, including other derived
 * units. Each constructor sets the kind to dervation and creates fresh lists, so list_units is
 * never null after construction. Component units are added and removed by reference, or removed by
 * ID, and looked up by ID returning the first match.
 */
namespace ELVATIA.Data.Schema
{
    using System;
    using System.Collections.Generic;

    /*
     * 派生计量用抽象类表示，便于集合对象的实现
     */
    public class UnitDerivation : UnitAbstract
    {
        string expression;    //表达式

        public UnitDerivation()
        {
            unitType = UnitType.dervation;
            list_units = new List<UnitAbstract>();
            // This replaces the list created by the base field initializer with a new empty one,
            // so the earlier list is simply dropped.
            localizations = new List<LocalizationClass>();
        }
        /// <summary>
        /// 初始化派生类计量
        /// </summary>
        /// <param name="unit_id">唯一标识</param>
       public UnitDerivation(string unit_id)
        {
             id = unit_id;
             unitType = UnitType.dervation;
             list_units = new List<UnitAbstract>();
             localizations = new List<LocalizationClass>();
        }
        /// <summary>
        ///  初始化派生类计量
        /// </summary>
        /// <param name="unit_id">唯一标识</param>
        /// <param name="unit_dimension">维度类</param>
       public UnitDerivation(string unit_id, DimensionClass unit_dimension)
        {
             id = unit_id;
             dimension = unit_dimension;
             unitType = UnitType.dervation;
             list_units = new List<UnitAbstract>();
             localizations = new List<LocalizationClass>();
        }
        /// <summary>
        /// 添加一个本土化实例
        /// </summary>
        /// <param name="item">添加的实例</param>
       public override void Add_Localization(LocalizationClass item)
        {
            localizations.Add(item);
        }
        /// <summary>
        /// 删除一个本土化实例
        /// </summary>
        /// <param name="item">删除的实例</param>
        /// <returns>True，删除成功；False,删除失败</returns>
       public override bool Remove_Localization(LocalizationClass item)
        {
            // Returning right after Remove ends the loop before the changed list is enumerated
            // again, which would throw.
            foreach (LocalizationClass temp in localizations)
            {
                if (temp == item)
                    return localizations.Remove(temp);
            }
            return false; 
        }
        /// <summary>
        /// 删除一个本土化实例
        /// </summary>
        /// <param name="item">删除的实例</param>
        /// <returns>True，删除成功；False,删除失败</returns>
       public override bool Remove_Localization(LocalizationEnum local)
        {
            foreach (LocalizationClass temp in localizations)
            {
                if (temp.Local == local)
                    return localizations.Remove(temp);
            }
            return false;
        }
        /// <summary>
        /// 返回一个本土化实例
        /// </summary>
        /// <param name="item">返回的实例</param>
        /// <returns></returns>
       public override LocalizationClass Return_Localization(LocalizationEnum local)
        {
            foreach (LocalizationClass temp in localizations)
            {
                if (temp.Local == local)
                    return temp;
            }
            return null;
        }
        /// <summary>
        /// 表达式
        /// </summary>
       public string Expression
       {
           set { expression = value; }
           get { return expression; }
       }

        /// <summary>
        /// Holds the units this one is derived from; it has no setter, so callers change it through
        /// Add_Units and Remove_Units or the list returned by List_units.
        /// </summary>
        List<UnitAbstract> list_units;
        /// <summary>
        /// 集合，描述派生类型基于计量类型派生出来的 
        /// </summary>
       public List<UnitAbstract> List_units
       {
           get { return list_units; }
       }
        /// <summary>
        /// 添加一个实例
        /// </summary>
        /// <param name="unit">待添加的实例</param>
       public void Add_Units(UnitAbstract unit)
        {
            list_units.Add(unit);
        }
        /// <summary>
        /// 删除一个实例
        /// </summary>
        /// <param name="unit">待删除的实例</param>
       public void Remove_Units(UnitAbstract unit)
        {
             // List.Remove drops only the first occurrence and reports nothing back here, so a
             // unit added twice stays once after one call.
             list_units.Remove(unit);
        }
        /// <summary>
        /// 删除一个实例
        /// </summary>
        /// <param name="unit_id">删除实例的唯一标识</param>
       public void Remove_Units(string unit_Attribute)
        {
            // Unlike the overload above, this removes every component whose ID equals the
            // argument; for IDs "m", "s", "m" and argument "m", only "s" remains.
            list_units.RemoveAll(unit => unit.ID == unit_Attribute);
        }
        /// <summary>
        /// 返回一个实例
        /// </summary>
        /// <param name="unit_id">返回实例的唯一标识</param>
        /// <returns></returns>
       public UnitAbstract Return_Unit(string unit_id)
        {
            // A null entry in list_units makes unit.ID throw; the catch turns that into a null
            // result, the same as no match.
            try
            {
                foreach (UnitAbstract unit in list_units)
                {
                    if (unit.ID == unit_id)
                    {
                        return unit;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
