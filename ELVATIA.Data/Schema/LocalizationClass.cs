/*
 * Carries one language's name, symbol and qualifying description for a dimension or unit, together
 * with the language it belongs to.
 */
namespace ELVATIA.Data.Schema
{
    /// <summary>
    /// 定义本土化属性实体类
    /// </summary>
    public class LocalizationClass
    {
        string name;    //全称
        string symbol;   //简称
        string description;   //限定词

        /// <summary>
        /// The ZH_CN default is always replaced by the constructor argument, and since Local has no
        /// setter the language stays fixed for the object's lifetime.
        /// </summary>
        LocalizationEnum local = LocalizationEnum.ZH_CN;

        public LocalizationClass(LocalizationEnum value)
        { 
            local = value;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 缩写
        /// </summary>
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }
        /// <summary>
        /// 限定性描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public LocalizationEnum Local
        {
            get { return local; }
        }
    }
    /// <summary>
    /// 本地化：中文，英语
    /// </summary>
    public enum LocalizationEnum
    {
        ZH_CN = 1,     //中文1    
        EN_US = 2     //英文2
    }
}
