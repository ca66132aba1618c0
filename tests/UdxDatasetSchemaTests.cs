/*
 * Checks the UDX dataset schema tree. A built tree with its kernel types, descriptions and tags
 * must survive being written to a file, a string and an XML element, with each form loaded into a
 * fresh schema. Every node type name must convert back to its enum value, and children must be
 * removable by node or by index. BuildSchema and AssertSameAsBuilt form a pair, so a change to one
 * must be mirrored in the other.
 */
using System;
using System.IO;
using System.Xml;
using ELVATIA.Data.Schema;
using Xunit;

namespace BackEnd.Tests
{
    public class UdxDatasetSchemaTests
    {
        /// <summary>
        /// Builds root → station (node) → readings (list) → reading (real), plus a second root
        /// child, name (string). The tags are set after the children are added, so the round trip
        /// must carry description changes made after insertion.
        /// </summary>
        private static UdxDatasetSchema BuildSchema()
        {
            UdxDatasetSchema schema = new UdxDatasetSchema(null, "dataset");
            UdxNodeSchema station = schema.addChildNode("station", ESchemaNodeType.EDTKT_NODE, "a station");
            UdxNodeSchema readings = station.addChildNode("readings", ESchemaNodeType.EDTKT_LIST, "its readings");
            readings.addChildNode("reading", new UdxNodeDescription(ESchemaNodeType.EDTKT_REAL, "one reading")).getDescription().modifyUnitTag("unit:mm");
            UdxNodeSchema name = schema.addChildNode("name", ESchemaNodeType.EDTKT_STRING, "the station's name");
            station.getDescription().modifyConceptTag("concept:station");
            station.getDescription().modifySpatialReferenceTag("EPSG:4326");
            name.getDescription().modifyUnitTag("unit:none");
            name.getDescription().modifyDataTemplateTag("template:name");
            return schema;
        }

        private static void AssertSameAsBuilt(UdxDatasetSchema schema)
        {
            Assert.Equal(2, schema.getChildNodeCount());
            UdxNodeSchema station = schema.getChildNode(0);
            Assert.Equal("station", station.getName());
            Assert.Equal(ESchemaNodeType.EDTKT_NODE, station.getDescription().getKernelType());
            Assert.Equal("a station", station.getDescription().getNodeDescription());
            Assert.Equal("concept:station", station.getDescription().getConceptTag());
            Assert.Equal("EPSG:4326", station.getDescription().getSpatialReferencefTag());
            // Tags that were never set are expected back as empty strings, such as the station's
            // unit tag and the name's concept tag.
            Assert.Equal("", station.getDescription().getUnitTag());
            UdxNodeSchema readings = station.getChildNode(0);
            // Compared as object arrays so that one assertion covers name, kernel type,
            // description and child count; the count of 1 confirms that readings holds only
            // reading.
            Assert.Equal(new object[] { "readings", ESchemaNodeType.EDTKT_LIST, "its readings", 1 },
                new object[] { readings.getName(), readings.getDescription().getKernelType(), readings.getDescription().getNodeDescription(), readings.getChildNodeCount() });
            UdxNodeSchema reading = readings.getChildNode(0);
            Assert.Equal(new object[] { "reading", ESchemaNodeType.EDTKT_REAL, "one reading", "unit:mm" },
                new object[] { reading.getName(), reading.getDescription().getKernelType(), reading.getDescription().getNodeDescription(), reading.getDescription().getUnitTag() });
            UdxNodeSchema name = schema.getChildNode(1);
            Assert.Equal(new object[] { "name", ESchemaNodeType.EDTKT_STRING, "the station's name", "unit:none", "template:name", "" },
                new object[] { name.getName(), name.getDescription().getKernelType(), name.getDescription().getNodeDescription(),
                    name.getDescription().getUnitTag(), name.getDescription().getDataTemplateTag(), name.getDescription().getConceptTag() });
        }

        [Fact]
        public void WritesTheTreeWithItsTagsToFileStringAndElementAndReadsItBack()
        {
            UdxDatasetSchema schema = BuildSchema();
            string file = Path.GetTempFileName();
            schema.FormatToXmlFile(file);
            string xml = "";
            schema.FormatToXmlStream(ref xml);
            // The element form is written into host, so it is read back from host's first child
            // rather than from host itself.
            XmlElement host = new XmlDocument().CreateElement("host");
            schema.FormatToXmlElement(ref host);

            // Each copy loads into a new schema, so no state left in the built one can hide a loss
            // in the round trip.
            UdxDatasetSchema fromFile = new UdxDatasetSchema(null, "dataset");
            fromFile.LoadFromXmlFile(file);
            AssertSameAsBuilt(fromFile);
            UdxDatasetSchema fromString = new UdxDatasetSchema(null, "dataset");
            fromString.LoadFromXmlStream(xml);
            AssertSameAsBuilt(fromString);
            UdxDatasetSchema fromElement = new UdxDatasetSchema(null, "dataset");
            fromElement.LoadFromXmlElement((XmlElement)host.FirstChild);
            AssertSameAsBuilt(fromElement);
        }

        [Fact]
        public void EveryNodeTypeReadsBackFromItsName()
        {
            // Every enum value must survive SchemaNodeType2String followed by
            // String2SchemaNodeType, so a new member needs both conversions.
            foreach (ESchemaNodeType type in Enum.GetValues(typeof(ESchemaNodeType)))
                Assert.Equal(type, UdxNodeDescription.String2SchemaNodeType(UdxNodeDescription.SchemaNodeType2String(type)));
        }

        [Fact]
        public void RemovesAChildByNodeAndByIndex()
        {
            UdxDatasetSchema schema = BuildSchema();
            UdxNodeSchema station = schema.getChildNode(0);

            // Removing the same node twice returns false the second time. Once station is gone,
            // name moves from index 1 to 0, so index 1 is out of range and removing it returns
            // false.
            Assert.True(schema.removeChildNode(station));
            Assert.False(schema.removeChildNode(station));
            Assert.Equal("name", schema.getChildNode(0).getName());
            Assert.False(schema.removeChildNode(1));
            Assert.True(schema.removeChildNode(0));
            Assert.Equal(0, schema.getChildNodeCount());
        }
    }
}
