/*
 * Holds a dimension: an ID, a kind fixed at construction, an expression string and a list of
 * localized names. Add_Localization keeps at most one entry per language by asking
 * IsLocalExistence first. The lookups and removals by language walk the list and stop at the first
 * match. The list is also exposed directly through Localization, so entries added there skip that
 * duplicate check.
 */
namespace ELVATIA.Data.Schema
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 定义了维度实体类
    /// </summary>
    public class DimensionClass
    {
        private string id;       //唯一标识
        private DimensionEnum type;      //类型
        private string expression;        //表达式

        List<LocalizationClass> localization = new List<LocalizationClass>(); //常值表达

        /// <summary>
        /// The kind has no setter, so it can only be chosen here; UnitSerialization picks compound
        /// for derived units and basic otherwise.
        /// </summary>
        public DimensionClass(DimensionEnum Dtype)
        {
            type = Dtype;
        }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string ID
        {
            set { id = value; }
            get { return id; }
        }
        /// <summary>
        /// 维度类型
        /// </summary>
        public DimensionEnum TYPE
        {
            get { return type; }
        }
        /// <summary>
        /// 维度表达式
        /// </summary>
        public string EXPRESSION
        {
            set { expression = value; }
            get { return expression; }
        }
        /// <summary>
        /// 本土化.名称符号描述
        /// </summary>
        public List<LocalizationClass> Localization
        {
            get { return localization; }
        }
        public void Add_Localization(LocalizationClass local)
        {
            // Entries are matched by language only, so adding a second EN_US entry with different
            // names is silently ignored and the first one is kept.
            if (IsLocalExistence(local))
                return;
            localization.Add(local);
        }
        public bool IsLocalExistence(LocalizationClass local)
        {
            // If local is null and the list is not empty, reading local.Local throws and the catch
            // turns that into false; on an empty list the loop never runs and false is returned
            // directly.
            try
            {
                foreach (LocalizationClass item in localization)
                {
                    if (item.Local == local.Local)
                    {
                        return true;
                    }

                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }
        public bool IsLocalExistence(LocalizationEnum local)
        {
            try
            {
                foreach (LocalizationClass item in localization)
                {
                    if (item.Local == local)
                    {
                        return true;
                    }

                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }
        public bool Remove_Localization(LocalizationClass local)
        {
            // Existence is tested by language, but List.Remove matches the instance, so passing a
            // different object with the same language returns false.
            if (IsLocalExistence(local))
            {
                return localization.Remove(local);
            }
            else return false;
        }
        public bool Remove_Localization(LocalizationEnum local)
        {
            if (IsLocalExistence(local))
            {
                return localization.Remove(Return_Localization(local));
            }
            return false;
        }
        public LocalizationClass Return_Localization(LocalizationEnum local)
        {
            try
            {
                foreach (LocalizationClass item in localization)
                {
                    if (item.Local == local)
                    {
                        return item;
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
