/*
 * Base for all unit kinds, holding the ID, the unit kind, the dimension and the localized names.
 * The localization methods here do nothing and report failure (false or null), so a subclass that
 * does not override them cannot add, remove or find entries through them. The three subclasses
 * shown override all four.
 */
namespace ELVATIA.Data.Schema
{
    using System.Collections.Generic;

    /// <summary>
    /// 计量抽象类
    /// </summary>
    public abstract class UnitAbstract
    {
        protected string id;      //唯一标识
        /// <summary>
        /// Set by each subclass constructor; UnitSerialization relies on it to choose the Type
        /// attribute and to cast to UnitDerivation or UnitPrimtive.
        /// </summary>
        protected UnitType unitType;
        protected DimensionClass dimension;
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string ID
        {
            set { id = value; }
            get { return id; }
        }
        public UnitType UType
        {
            get { return unitType; }
            set { unitType = value; }

        }
        /// <summary>
        /// 维度类
        /// </summary>
        public DimensionClass Dimension
        {
            set { dimension = value; }
            get { return dimension; }
        }

        /// <summary>
        /// Only a getter is exposed, but the list itself is mutable, and UnitSerialization adds to
        /// it directly.
        /// </summary>
        protected List<LocalizationClass> localizations = new List<LocalizationClass>();
        public List<LocalizationClass> Localizations
        {
            get { return localizations; }
        }
        #region
        /*
         * 添加一个本土化实例
         * @param LocalizationClass,添加的实例
         */
        public virtual void Add_Localization(LocalizationClass item)
        {
        }
        /*
         * 删除一个本土化实例
         * @param LocalizationClass,添加的实例
         * @return: True，删除成功；False,删除失败
         */
        public virtual bool Remove_Localization(LocalizationClass item)
        {
            return false;
        }
        /*
          * 删除一个本土化实例
          * @param LocalizationEnum,添加的实例
          * @return: True，删除成功；False,删除失败
          */
        public virtual bool Remove_Localization(LocalizationEnum local)
        {
            return false;
        }
        /*
         * 返回一个本土化实例
         * @param LocalizationEnum,添加的实例
         * @return: 本土化实例
         */
        public virtual LocalizationClass Return_Localization(LocalizationEnum local)
        {
            return null;
        }
        #endregion
    }
}
