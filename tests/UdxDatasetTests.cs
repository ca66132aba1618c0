/*
 * Builds a UDX dataset with one child of each kernel type, then writes it to a temporary file and
 * to a string. Both are loaded into fresh datasets and the reloaded values are checked. The
 * re-formatted XML of each copy must equal the first string. The typed values are then read back
 * by child index, which follows the order the children were added.
 */
using System.IO;
using ELVATIA.Data;
using Xunit;

namespace BackEnd.Tests
{
    public class UdxDatasetTests
    {
        [Fact]
        public void EveryKernelTypeFormatsToFileAndStringAndLoadsBack()
        {
            // The values probe the text form: a negative int, 0.1 + 0.2 (not exactly 0.3, so it
            // reloads equal only if all its digits are written), a string with spaces, commas and
            // semicolons, and 1e-9 in exponent form.
            UdxDataset dataset = new UdxDataset();
            (dataset.addChildNode("count", EKernelType.EKT_INT).getKernel() as UdxKernelIntValue).setTypedValue(-42);
            (dataset.addChildNode("rain", EKernelType.EKT_REAL).getKernel() as UdxKernelRealValue).setTypedValue(0.1 + 0.2);
            (dataset.addChildNode("label", EKernelType.EKT_STRING).getKernel() as UdxKernelStringValue).setTypedValue("a b, c; d");
            (dataset.addChildNode("v2", EKernelType.EKT_VECTOR2).getKernel() as UdxKernelVector2dValue).setTypedValue(1.5, -2);
            (dataset.addChildNode("v3", EKernelType.EKT_VECTOR3).getKernel() as UdxKernelVector3dValue).setTypedValue(1, 2, 3.25);
            (dataset.addChildNode("v4", EKernelType.EKT_VECTOR4).getKernel() as UdxKernelVector4dValue).setTypedValue(1, 2, 3, 1e-9);
            UdxKernelIntArray ints = dataset.addChildNode("ints", EKernelType.EKT_INT_LIST).getKernel() as UdxKernelIntArray;
            ints.addTypedValue(7);
            ints.addTypedValue(8);
            (dataset.addChildNode("reals", EKernelType.EKT_REAL_LIST).getKernel() as UdxKernelRealArray).addTypedValue(2.5);
            UdxKernelStringArray strings = dataset.addChildNode("strings", EKernelType.EKT_STRING_LIST).getKernel() as UdxKernelStringArray;
            strings.addTypedValue("x y");
            strings.addTypedValue("p,q;r");
            (dataset.addChildNode("v2s", EKernelType.EKT_VECTOR2_LIST).getKernel() as UdxKernelVector2dArray).addTypedValue(3, 4);
            (dataset.addChildNode("v3s", EKernelType.EKT_VECTOR3_LIST).getKernel() as UdxKernelVector3dArray).addTypedValue(5, 6, 7);
            // v4s is added with no values, so it checks that an empty list reloads with a count of
            // 0.
            dataset.addChildNode("v4s", EKernelType.EKT_VECTOR4_LIST);
            string file = Path.GetTempFileName();
            dataset.FormatToXmlFile(file);
            string xml = dataset.FormatToXmlStream();

            UdxDataset fromFile = new UdxDataset();
            Assert.True(fromFile.LoadFromXmlFile(file));
            UdxDataset fromString = new UdxDataset();
            Assert.True(fromString.LoadFromXmlStream(xml));

            // names, types and values all stand in the XML: both load back to the same
            Assert.Equal(xml, fromFile.FormatToXmlStream());
            Assert.Equal(xml, fromString.FormatToXmlStream());
            // Children are read back by index: 0 to 5 are the single values and 6 to 11 the lists,
            // in the order they were added.
            Assert.Equal(-42, (fromFile.getChildNode(0).getKernel() as UdxKernelIntValue).getTypedValue());
            // Assert.Equal on two doubles compares them exactly here, so the stored text must give
            // back the same value as 0.1 + 0.2.
            Assert.Equal(0.1 + 0.2, (fromFile.getChildNode(1).getKernel() as UdxKernelRealValue).getTypedValue());
            Assert.Equal("a b, c; d", (fromFile.getChildNode(2).getKernel() as UdxKernelStringValue).getTypedValue());
            Assert.Equal(new Vector2d(1.5, -2), (fromFile.getChildNode(3).getKernel() as UdxKernelVector2dValue).getTypedValue());
            Assert.Equal(new Vector3d(1, 2, 3.25), (fromFile.getChildNode(4).getKernel() as UdxKernelVector3dValue).getTypedValue());
            Assert.Equal(new Vector4d(1, 2, 3, 1e-9), (fromFile.getChildNode(5).getKernel() as UdxKernelVector4dValue).getTypedValue());
            UdxKernelIntArray loadedInts = fromFile.getChildNode(6).getKernel() as UdxKernelIntArray;
            Assert.Equal(new[] { 7, 8 }, new[] { loadedInts.getTypedValueByIndex(0), loadedInts.getTypedValueByIndex(1) });
            Assert.Equal(2.5, (fromFile.getChildNode(7).getKernel() as UdxKernelRealArray).getTypedValueByIndex(0));
            // The lists from index 8 on are read from the string copy, so each source gets its own
            // value checks as well as the XML comparison.
            UdxKernelStringArray loadedStrings = fromString.getChildNode(8).getKernel() as UdxKernelStringArray;
            Assert.Equal(new[] { "x y", "p,q;r" }, new[] { loadedStrings.getTypedValueByIndex(0), loadedStrings.getTypedValueByIndex(1) });
            Assert.Equal(new Vector2d(3, 4), (fromString.getChildNode(9).getKernel() as UdxKernelVector2dArray).getTypedValueByIndex(0));
            Assert.Equal(new Vector3d(5, 6, 7), (fromString.getChildNode(10).getKernel() as UdxKernelVector3dArray).getTypedValueByIndex(0));
            Assert.Equal(0, (fromString.getChildNode(11).getKernel() as UdxKernelVector4dArray).getCount());
        }
    }
}
