/*
 * Keeps a flat list of named value nodes and writes it to an XML file or string, or reads one
 * back. addChildNode gets its kernel from createKernel, so each node's kernel class matches its
 * EKernelType. formatToXmlDocument writes one UdxNode element per node with name and type
 * attributes and lets the kernel fill in the value or Item children. loadFromXmlDocument parses
 * the type back and calls addChildNode for each element. Loading appends to any nodes already in
 * the list rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ELVATIA.Data
{
    /// <summary>
    /// a named node of a dataset and the kernel that holds its value(s)
    /// </summary>
    public class UdxNode
    {
        /// <summary>
        /// These fields are internal so that UdxDataset can write the name and type attributes
        /// without public getters.
        /// </summary>
        internal String mName;
        internal EKernelType mKernelType;
        internal UdxKernel mKernel;

        internal UdxNode(String pName, EKernelType pKernelType, UdxKernel pKernel)
        {
            mName = pName;
            mKernelType = pKernelType;
            mKernel = pKernel;
        }

        public UdxKernel getKernel()
        {
            return mKernel;
        }
    }

    /// <summary>
    /// a set of value nodes, written to XML in the manner of UdxDatasetSchema:
    /// &lt;UdxDataset&gt;&lt;UdxNode name="..." type="EKT_INT" value="..."/&gt;...&lt;/UdxDataset&gt;
    /// </summary>
    public class UdxDataset
    {
        private List<UdxNode> mChildNodes = new List<UdxNode>();

        public UdxNode addChildNode(String pName, EKernelType pKernelType)
        {
            // createKernel throws for a type it has no case for, and then no node is added.
            UdxNode pNode = new UdxNode(pName, pKernelType, createKernel(pKernelType));
            mChildNodes.Add(pNode);
            return pNode;
        }

        public UdxNode getChildNode(int idx)
        {
            // The index follows insertion order, loaded nodes included. An out-of-range index
            // throws.
            return mChildNodes[idx];
        }

        public bool FormatToXmlFile(String fileName)
        {
            // Save overwrites an existing file, and its exceptions propagate, so true is returned
            // whenever the call returns at all.
            formatToXmlDocument().Save(fileName);
            return true;
        }

        public String FormatToXmlStream()
        {
            // No XML declaration is ever added to the document, so InnerXml is just the UdxDataset
            // element as one line of markup.
            return formatToXmlDocument().InnerXml;
        }

        public bool LoadFromXmlFile(String fileName)
        {
            XmlDocument pDoc = new XmlDocument();
            pDoc.Load(fileName);
            return loadFromXmlDocument(pDoc);
        }

        public bool LoadFromXmlStream(String xmlStr)
        {
            XmlDocument pDoc = new XmlDocument();
            pDoc.LoadXml(xmlStr);
            return loadFromXmlDocument(pDoc);
        }

        private XmlDocument formatToXmlDocument()
        {
            XmlDocument pDoc = new XmlDocument();
            XmlElement pRootEle = pDoc.CreateElement("UdxDataset");
            pDoc.AppendChild(pRootEle);
            foreach (UdxNode pNode in mChildNodes)
            {
                XmlElement pNodeEle = pDoc.CreateElement("UdxNode");
                pRootEle.AppendChild(pNodeEle);
                pNodeEle.SetAttribute("name", pNode.mName);
                pNodeEle.SetAttribute("type", pNode.mKernelType.ToString());
                pNode.mKernel.FormatToXmlElement(pNodeEle);
            }
            return pDoc;
        }

        private bool loadFromXmlDocument(XmlDocument pDoc)
        {
            // The root element's name isn't checked. Each child is cast to XmlElement, so a
            // non-element child such as a comment throws InvalidCastException.
            foreach (XmlElement pNodeEle in pDoc.DocumentElement.ChildNodes)
            {
                // A missing type attribute reads as "", which Enum.Parse rejects with
                // ArgumentException. The node is appended before its kernel reads the element, so
                // a kernel that fails to parse leaves that node in the list.
                EKernelType pKernelType = (EKernelType)Enum.Parse(typeof(EKernelType), pNodeEle.GetAttribute("type"));
                addChildNode(pNodeEle.GetAttribute("name"), pKernelType).mKernel.LoadFromXmlElement(pNodeEle);
            }
            return true;
        }

        private static UdxKernel createKernel(EKernelType pKernelType)
        {
            switch (pKernelType)
            {
                case EKernelType.EKT_INT: return new UdxKernelIntValue();
                case EKernelType.EKT_REAL: return new UdxKernelRealValue();
                case EKernelType.EKT_STRING: return new UdxKernelStringValue();
                case EKernelType.EKT_VECTOR2: return new UdxKernelVector2dValue();
                case EKernelType.EKT_VECTOR3: return new UdxKernelVector3dValue();
                case EKernelType.EKT_VECTOR4: return new UdxKernelVector4dValue();
                case EKernelType.EKT_INT_LIST: return new UdxKernelIntArray();
                case EKernelType.EKT_REAL_LIST: return new UdxKernelRealArray();
                case EKernelType.EKT_STRING_LIST: return new UdxKernelStringArray();
                case EKernelType.EKT_VECTOR2_LIST: return new UdxKernelVector2dArray();
                case EKernelType.EKT_VECTOR3_LIST: return new UdxKernelVector3dArray();
                case EKernelType.EKT_VECTOR4_LIST: return new UdxKernelVector4dArray();
            }
            // Reached for any EKernelType value not listed in the switch.
            throw new ArgumentException("A dataset node can't hold a kernel of type " + pKernelType);
        }
    }
}
