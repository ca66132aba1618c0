/*
 * Converts a unit to and from a small XML form: one Unit element with ID, Dimension, Type and, for
 * primitive and derived units, Expression attributes, plus a Localizations child with one
 * Localization element per entry. Serialization writes every entry, while DeSerialization rebuilds
 * the unit kind from Type, restores only the dimension's ID and reads at most two Localization
 * elements. The two methods share no state; they agree only on these element and attribute names.
 */
namespace ELVATIA.Data.Schema
{
    using System;
    using System.Text;
    using System.Xml;
    using System.IO;
    public class UnitSerialization
    {
        /// <summary>
        /// 计量单位实例序列化函数
        /// </summary>
        /// <param name="unit">待序列化的实例</param>
        /// <returns></returns>
        public static string Serialization(UnitAbstract unit)
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            // WriteStartDocument would otherwise emit an XML declaration; omitting it leaves the
            // string starting at the Unit element.
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            XmlWriter w = XmlWriter.Create(sb, settings);
            w.WriteStartDocument();
            // Only the dimension's ID is written, not its kind, expression or localizations, so
            // DeSerialization derives the kind from the unit type.
            w.WriteStartElement("Unit");
            //ID
            w.WriteAttributeString("ID", unit.ID);
            //Dimenison
            w.WriteAttributeString("Dimension", unit.Dimension.ID);
            //UnitType
            switch (unit.UType) {
                case UnitType.basic:
                    w.WriteAttributeString("Type", "Basic");
                    break;
                case UnitType.primtive:
                    w.WriteAttributeString("Type", "Primitive");
                    break;
                case UnitType.dervation:
                    w.WriteAttributeString("Type", "Derivation");
                    break;
            }
            //Expression
            if (unit.UType == UnitType.dervation)
            {
                // The cast relies on UType matching the runtime class, as each subclass
                // constructor sets it.
                w.WriteAttributeString("Expression", ((UnitDerivation)unit).Expression);
            }
            if (unit.UType == UnitType.primtive)
            {
                w.WriteAttributeString("Expression", ((UnitPrimtive)unit).Expression);
            }
            //Localizations
            w.WriteStartElement("Localizations");
            foreach (LocalizationClass ltemp in unit.Localizations)
            {
                w.WriteStartElement("Localization");
                // A Local value that is neither EN_US nor ZH_CN gets no Local attribute, and
                // DeSerialization would read such an entry back as ZH_CN.
                if (ltemp.Local == LocalizationEnum.EN_US)
                    w.WriteAttributeString("Local", "EN_US");
                else if (ltemp.Local == LocalizationEnum.ZH_CN)
                    w.WriteAttributeString("Local", "ZH_CN");
                w.WriteAttributeString("Name", ltemp.Name);
                w.WriteAttributeString("Description", ltemp.Description);
                w.WriteAttributeString("Symbol", ltemp.Symbol);
                w.WriteEndElement();

            }
            w.WriteEndElement();

            w.WriteEndElement();

            w.WriteEndDocument();
            // Flush pushes any buffered output into sb; without it ToString could return a
            // truncated document.
            w.Flush();

            return sb.ToString();
        }
        /// <summary>
        /// 计量单位实例的反序列化函数
        /// </summary>
        /// <param name="xmlStr">反序列化的字符串</param>
        /// <returns></returns>
        /// 
        public static UnitAbstract DeSerialization(string xmlStr)
        {
            UnitAbstract me = null;

            XmlReader reader = XmlReader.Create(new StringReader(xmlStr));

            //定位到Unit开始位置
            reader.ReadToFollowing("Unit");
            //唯一标识
            string id = reader.GetAttribute("ID");
            //计量类型
            string Type=reader.GetAttribute("Type");

            
            //类型的实例化
            {
                // Falls back to a lowercase id attribute when ID is absent.
                if (id == null)
                    id = reader.GetAttribute("id");
                if (Type =="Basic")
                    me = new UnitBasic();
                else if (Type == "Primitive")
                    me = new UnitPrimtive() { Expression = reader.GetAttribute("Expression") };
                else if (Type == "Derivation")
                    me = new UnitDerivation() { Expression = reader.GetAttribute("Expression") };
                // ID is assigned after the subclass is chosen; the dimension built next gets
                // compound kind for a derived unit and basic otherwise, holding only the stored
                // ID. For example Type "Derivation" with Dimension "L" yields a UnitDerivation
                // whose dimension is compound with ID "L".
                me.ID = id;
                //维度只存其ID; 派生计量的维度为派生维度
                me.Dimension = new DimensionClass(me.UType == UnitType.dervation ? DimensionEnum.compound : DimensionEnum.basic) { ID = reader.GetAttribute("Dimension") };

            }
            //定位到Localizations
            reader.ReadToFollowing("Localizations");

            //定位到一个Localization
            if (reader.ReadToDescendant("Localization"))
            {
                // Any Local value other than EN_US, including a missing attribute, is read as
                // ZH_CN.
                if (reader.GetAttribute("Local")=="EN_US")
                {
                    string name = reader.GetAttribute("Name");
                    string symbol = reader.GetAttribute("Symbol");
                    string description = reader.GetAttribute("Description");
                    // Entries go straight into the Localizations list rather than through
                    // Add_Localization, so no override logic runs here.
                    me.Localizations.Add(new LocalizationClass(LocalizationEnum.EN_US) { Name = name, Symbol = symbol, Description = description });
                }
                else
                {
                    string name = reader.GetAttribute("Name");
                    string symbol = reader.GetAttribute("Symbol");
                    string description = reader.GetAttribute("Description");
                    me.Localizations.Add(new LocalizationClass(LocalizationEnum.ZH_CN) { Name = name, Symbol = symbol, Description = description });
                }
            }
            //定位到下一个Localization
            if (reader.ReadToNextSibling("Localization"))
            {
                // Only one sibling after the first Localization is read, so a third or later entry
                // in the XML is not restored.
                if (reader.GetAttribute("Local") == "EN_US")
                {
                    string name = reader.GetAttribute("Name");
                    string symbol = reader.GetAttribute("Symbol");
                    string description = reader.GetAttribute("Description");
                    me.Localizations.Add(new LocalizationClass(LocalizationEnum.EN_US) { Name = name, Symbol = symbol, Description = description });
                }
                else
                {
                    string name = reader.GetAttribute("Name");
                    string symbol = reader.GetAttribute("Symbol");
                    string description = reader.GetAttribute("Description");
                    me.Localizations.Add(new LocalizationClass(LocalizationEnum.ZH_CN) { Name = name, Symbol = symbol, Description = description });
                }
            }
            reader.Close();

            return me;
        }
    }
}
