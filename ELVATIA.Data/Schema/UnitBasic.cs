/*
 * A unit of the basic kind, storing its localized names in the inherited list with no duplicate or
 * null check. Removal and lookup scan the list in order and act on the first match.
 */
namespace ELVATIA.Data.Schema
{
    using System.Collections.Generic;

    /// <summary>
    /// 基本计量，小写，直线米
    /// </summary>
    public class UnitBasic : UnitAbstract
    {
        public UnitBasic()
        {
            unitType = UnitType.basic;
        }
        /// <summary>
        /// The dimension object is stored as given, not copied, so later changes to it show through
        /// this unit.
        /// </summary>
        public UnitBasic(string unit_id, DimensionClass unit_dimension)
        {
            unitType = UnitType.basic;
            id = unit_id;
            dimension = unit_dimension;
        }
        /// <summary>
        /// 添加一个本土化实例
        /// </summary>
        /// <param name="item">添加的实例</param>
        public override void Add_Localization(LocalizationClass local)
        {
            localizations.Add(local);
        }
        /// <summary>
        /// 删除一个本土化实例
        /// </summary>
        /// <param name="item">删除的实例</param>
        /// <returns>True，删除成功；False,删除失败</returns>
        public override bool  Remove_Localization(LocalizationClass item)
        {
            // Returning straight after Remove keeps the foreach from advancing over a list that
            // was just changed, which would throw.
            foreach (LocalizationClass temp in localizations)
            {
                if (temp==item)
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
            // With two entries of the same language, only the first one found is removed; call
            // again to remove the next.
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
    }
}
