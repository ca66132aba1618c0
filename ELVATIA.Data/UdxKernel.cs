/*
 * Converts a node's value, or its list of values, to XML text and back. UdxKernel holds the shared
 * conversions: FormatValue writes doubles with the round-trip "R" format and vectors as
 * space-separated components, all in the invariant culture, and ParseValue reverses this by the
 * target type. UdxKernelValue keeps one value in the element's value attribute, and UdxKernelArray
 * keeps its list as one Item child per value. The concrete classes only add typed setters,
 * building the vector structs from their components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ELVATIA.Data
{
    /// <summary>
    /// the value(s) a node holds. A value kernel is written in the 'value'
    /// attribute of its node, an array kernel as one 'Item' element a value.
    /// </summary>
    public abstract class UdxKernel
    {
        internal abstract void FormatToXmlElement(XmlElement pElement);

        internal abstract void LoadFromXmlElement(XmlElement pElement);

        internal static String FormatValue(Object pValue)
        {
            if (pValue is double)
                return ((double)pValue).ToString("R", CultureInfo.InvariantCulture);
            if (pValue is Vector2d)
            {
                Vector2d v = (Vector2d)pValue;
                return FormatComponents(v.x, v.y);
            }
            if (pValue is Vector3d)
            {
                Vector3d v = (Vector3d)pValue;
                return FormatComponents(v.x, v.y, v.z);
            }
            if (pValue is Vector4d)
            {
                Vector4d v = (Vector4d)pValue;
                return FormatComponents(v.x, v.y, v.z, v.m);
            }
            // Ints and strings end up here. Convert.ToString returns "" for a null string, so a
            // null value is written as "" and reads back as "", not null.
            return Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }

        internal static Object ParseValue(Type pType, String pText)
        {
            if (pType == typeof(String))
                return pText;
            if (pType == typeof(int))
                return int.Parse(pText, CultureInfo.InvariantCulture);
            // Doubles and all three vector types share this split. For example, "1 2.5 -3" gives c
            // = {1, 2.5, -3} for a Vector3d. Extra components are ignored, too few throw
            // IndexOutOfRangeException, and an empty text throws FormatException.
            double[] c = Array.ConvertAll(pText.Split(' '), s => double.Parse(s, CultureInfo.InvariantCulture));
            if (pType == typeof(Vector2d))
                return new Vector2d(c[0], c[1]);
            if (pType == typeof(Vector3d))
                return new Vector3d(c[0], c[1], c[2]);
            if (pType == typeof(Vector4d))
                return new Vector4d(c[0], c[1], c[2], c[3]);
            // Any type not tested above is returned as a double, so the caller's cast to T
            // succeeds only when T is double.
            return c[0];
        }

        private static String FormatComponents(params double[] pComponents)
        {
            // Each component goes through FormatValue, so it also gets "R". For example,
            // Vector2d(0.5, 2) is written as "0.5 2".
            return String.Join(" ", Array.ConvertAll(pComponents, c => FormatValue(c)));
        }
    }

    public abstract class UdxKernelValue<T> : UdxKernel
    {
        protected T mValue;

        public T getTypedValue()
        {
            return mValue;
        }

        internal override void FormatToXmlElement(XmlElement pElement)
        {
            pElement.SetAttribute("value", FormatValue(mValue));
        }

        internal override void LoadFromXmlElement(XmlElement pElement)
        {
            // GetAttribute returns "" for a missing value attribute. That loads as "" for a string
            // kernel and throws for int, double and vector kernels.
            mValue = (T)ParseValue(typeof(T), pElement.GetAttribute("value"));
        }
    }

    public abstract class UdxKernelArray<T> : UdxKernel
    {
        protected List<T> mValues = new List<T>();

        public int getCount()
        {
            return mValues.Count;
        }

        public T getTypedValueByIndex(int idx)
        {
            return mValues[idx];
        }

        internal override void FormatToXmlElement(XmlElement pElement)
        {
            foreach (T value in mValues)
            {
                // Items are created through the element's OwnerDocument because an XmlElement can
                // only be appended within the document that created it.
                XmlElement pItem = pElement.OwnerDocument.CreateElement("Item");
                pItem.SetAttribute("value", FormatValue(value));
                pElement.AppendChild(pItem);
            }
        }

        internal override void LoadFromXmlElement(XmlElement pElement)
        {
            // Values are appended to the existing list, so loading the same element twice doubles
            // the list. Every child must be an element, or the cast throws.
            foreach (XmlElement pItem in pElement.ChildNodes)
            {
                mValues.Add((T)ParseValue(typeof(T), pItem.GetAttribute("value")));
            }
        }
    }

    public class UdxKernelIntValue : UdxKernelValue<int>
    {
        public void setTypedValue(int pValue) { mValue = pValue; }
    }

    public class UdxKernelRealValue : UdxKernelValue<double>
    {
        public void setTypedValue(double pValue) { mValue = pValue; }
    }

    public class UdxKernelStringValue : UdxKernelValue<String>
    {
        public void setTypedValue(String pValue) { mValue = pValue; }
    }

    public class UdxKernelVector2dValue : UdxKernelValue<Vector2d>
    {
        /// <summary>
        /// The vector kernels take components rather than a struct and build the struct themselves,
        /// for single values and lists alike.
        /// </summary>
        public void setTypedValue(double x, double y) { mValue = new Vector2d(x, y); }
    }

    public class UdxKernelVector3dValue : UdxKernelValue<Vector3d>
    {
        public void setTypedValue(double x, double y, double z) { mValue = new Vector3d(x, y, z); }
    }

    public class UdxKernelVector4dValue : UdxKernelValue<Vector4d>
    {
        public void setTypedValue(double x, double y, double z, double m) { mValue = new Vector4d(x, y, z, m); }
    }

    public class UdxKernelIntArray : UdxKernelArray<int>
    {
        public void addTypedValue(int pValue) { mValues.Add(pValue); }
    }

    public class UdxKernelRealArray : UdxKernelArray<double>
    {
        public void addTypedValue(double pValue) { mValues.Add(pValue); }
    }

    public class UdxKernelStringArray : UdxKernelArray<String>
    {
        public void addTypedValue(String pValue) { mValues.Add(pValue); }
    }

    public class UdxKernelVector2dArray : UdxKernelArray<Vector2d>
    {
        public void addTypedValue(double x, double y) { mValues.Add(new Vector2d(x, y)); }
    }

    public class UdxKernelVector3dArray : UdxKernelArray<Vector3d>
    {
        public void addTypedValue(double x, double y, double z) { mValues.Add(new Vector3d(x, y, z)); }
    }

    public class UdxKernelVector4dArray : UdxKernelArray<Vector4d>
    {
        public void addTypedValue(double x, double y, double z, double m) { mValues.Add(new Vector4d(x, y, z, m)); }
    }
}
