/*
 * A primitive unit that links to one UnitBasic and carries an expression string alongside the
 * inherited ID, dimension and localized names. Unlike the other subclasses, it silently ignores
 * null localization entries when adding. Removal and lookup scan the list in order and act on the
 * first match.
 */
namespace ELVATIA.Data.Schema
{
    using System.Collections.Generic;

    /// <summary>
    /// 原始计量，大写，不可再分的计量即为基本计量
    /// </summary>
    public class UnitPrimtive:UnitAbstract
    {
        UnitBasic unitbasic;
        string expression;

        public UnitPrimtive()
        {
            unitType = UnitType.primtive;
        }
        public UnitPrimtive(UnitBasic basic)
        {
            unitType = UnitType.primtive;
            // The given UnitBasic is kept by reference, and this constructor leaves ID and
            // dimension unset.
            unitbasic=basic;
        }
        public UnitPrimtive(UnitBasic basic,string id,string dimension)
        {
            unitType = UnitType.primtive;
            unitbasic = basic;
            this.id = id;
            // Only a dimension ID is given, so a new basic-kind DimensionClass is built to hold
            // it, with its expression unset and its localizations empty.
            this.dimension = new DimensionClass(DimensionEnum.basic) { ID = dimension };
        }
        public UnitBasic UnitBasic
        {
            set { unitbasic = value; }
            get { return unitbasic;}
        }
        /// <summary>
        /// 添加一个本土化实例
        /// </summary>
        /// <param name="item">添加的实例</param>
        public override void Add_Localization(LocalizationClass item)
        {
            // A null item is dropped, so entries added here never make temp.Local throw in the
            // removal and lookup loops below.
            if (item != null)
            {
                localizations.Add(item);
            }
        }
        /// <summary>
        /// 删除一个本土化实例
        /// </summary>
        /// <param name="item">删除的实例</param>
        /// <returns>True，删除成功；False,删除失败</returns>
        public override bool Remove_Localization(LocalizationEnum item)
        {
            // Returning right after Remove stops the foreach before it moves over the changed
            // list, which would throw.
            foreach (LocalizationClass temp in localizations)
            {
                if (temp.Local == item)
                    return localizations.Remove(temp);
            }
            return false;
        }
        /// <summary>
        /// 删除一个本土化实例
        /// </summary>
        /// <param name="item">删除的实例</param>
        /// <returns>True，删除成功；False,删除失败</returns>
        public override bool Remove_Localization(LocalizationClass item)
        {
            foreach (LocalizationClass temp in localizations)
            {
                if (temp == item)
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
        /// 属性值的表达式
        /// </summary>
        public string Expression
        {
            set { expression = value; }
            get { return expression; }
        }
    }
}
