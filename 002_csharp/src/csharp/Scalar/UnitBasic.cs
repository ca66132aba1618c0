namespace ELVATIA.Data.Schema
{
    using System.Collections.Generic;

    /// <summary>
    /// 基本计量，小写，直线米
    /// </summary>
    public class UnitBasic : UnitAbstract
    {
        /// <summary>
        ///默认唯一标识
        /// </summary>
        string id;
        public UnitBasic()
        {

        }
        public UnitBasic(string unit_id, DimensionClass unit_dimension)
        {
            id = unit_id;
            dimension = unit_dimension;
        }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string ID
        {
            set { id = value; }
            get { return id; }
        }
        DimensionClass dimension;
        /// <summary>
        /// 关联的基本维度
        /// </summary>
        public DimensionClass Dimension
        {
            set { dimension = value; }
            get { return dimension; }
        }
        List<LocalizationClass> localizations = new List<LocalizationClass>();
        /// <summary>
        /// 本段化内容集
        /// </summary>
        public List<LocalizationClass> Localizations
        {
            get { return localizations; }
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
