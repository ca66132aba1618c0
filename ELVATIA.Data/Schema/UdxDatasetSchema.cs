/*
 * Holds a tree of schema nodes and moves it to and from an XML layout with a UdxDeclaration root,
 * a UdxNode container of nested UdxNode elements, and an optional SemanticAttachment of four tag
 * lists. Loading first rebuilds the node tree recursively through ParseXDO, then applies concept,
 * spatial reference, unit and data template tags by looking nodes up by name with getNodeWithId,
 * so tags can only attach once the tree exists. Writing walks the tree through FormatXDO, which
 * appends each node's element and fills tag lists it finds at fixed child positions under the
 * root, and the attachment is dropped if all four lists stay empty. The remaining classes keep
 * concepts, their classifiers and localizations in lists searched in order by ID or locale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ELVATIA.Data.Schema
{
    /// <summary>
    /// Root of a schema tree; the public accessors below forward to the base class, and the root's
    /// own description is set by the constructor.
    /// </summary>
    public class UdxDatasetSchema : UdxNodeSchema
    {
        /// <summary>
        /// Passes no description to the base and then sets one, so a new root has EDTKT_NODE kind
        /// and an empty info string.
        /// </summary>
        public UdxDatasetSchema(UdxNodeSchema pParent, String pName)
            : base(pParent, pName, null)
        {
            mDescription = new UdxNodeDescription(ESchemaNodeType.EDTKT_NODE, "");
        }

		/// <summary>
		/// Each of these accessors only calls the base member of the same name and signature, so
		/// the behaviour is exactly that of UdxNodeSchema.
		/// </summary>
		public String getName(){
			return base.getName();
		}

		public UdxNodeDescription getDescription(){
			return base.getDescription();
		}

		public Int32 getChildNodeCount(){
			return base.getChildNodeCount();
		}

		public UdxNodeSchema getChildNode(Int32 idx){
			return base.getChildNode(idx);
		}

		public UdxNodeSchema addChildNode(String pName, UdxNodeDescription pDescription){
			return base.addChildNode(pName, pDescription);
		}

		public UdxNodeSchema addChildNode(String pName, ESchemaNodeType pNodeType, String pNodeInfo = ""){
			return base.addChildNode(pName, pNodeType, pNodeInfo);
		}

		public bool removeChildNode(UdxNodeSchema pNode){
			return base.removeChildNode(pNode);
		}

		public bool removeChildNode(Int32 idx){
			return base.removeChildNode(idx);
		}

		#region IO

		/// <summary>
		/// Loads a schema from a file and adds its nodes under this root, next to any children
		/// already present. Expects the document element's first child to be the node container and
		/// its second, if any, the semantic attachment. Returns true whenever nothing throws; file
		/// and parse errors propagate from XmlDocument.Load.
		/// </summary>
		public bool LoadFromXmlFile(String fileName)
        {     
			XmlDocument pDoc = new XmlDocument();
			pDoc.Load(fileName);
			XmlElement pRoot = pDoc.DocumentElement;
			// Steps into the node container; every child it holds must be an element, since a
			// comment or text node there would fail the cast.
			pRoot = (XmlElement)pRoot.ChildNodes[0];
			int childCount = pRoot.ChildNodes.Count;
			for (int i = 0; i < childCount; i++)
			{
				// Each top-level element becomes a direct child of this root, in document order.
				ParseXDO(this, (XmlElement)pRoot.ChildNodes[i]);
			}

			// XmlNodeList returns null for an index past its end, so a document holding only the
			// node container skips tagging instead of throwing.
			XmlElement pSemanticAttachment = (XmlElement)pDoc.DocumentElement.ChildNodes[1];
			if (pSemanticAttachment != null)
			{
				// Tags are applied only after the whole tree is parsed, because getNodeWithId
				// searches the built nodes by name; a nodeId with no matching name is skipped, and
				// GetAttribute yields an empty string for a missing attribute.
				childCount = pSemanticAttachment.ChildNodes.Count;
				for (int i = 0; i < childCount; i++)
				{
					XmlElement pTemp = (XmlElement)pSemanticAttachment.ChildNodes[i];
					String tempName = pTemp.Name;
					if (tempName == "Concepts")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String conceptId = it.GetAttribute("conceptId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyConceptTag(conceptId);
						}
						continue;
					}

					if (tempName == "SpatialRefs")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String spatialRefId = it.GetAttribute("spatialRefId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifySpatialReferenceTag(spatialRefId);
						}
						continue;
					}

					if (tempName == "Units")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String unitId = it.GetAttribute("unitId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyUnitTag(unitId);
						}
						continue;
					}

					// A section with any other name matches none of the four tests and is ignored;
					// the continue statements only skip the remaining name tests.
					if (tempName == "DataTemplates")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String dataTemplateId = it.GetAttribute("dataTemplateId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyDataTemplateTag(dataTemplateId);
						}
						continue;
					}
				}
			}
			return true;
        }

		/// <summary>
		/// Writes the whole tree to a file as UdxDeclaration holding a UdxNode container followed
		/// by SemanticAttachment with Concepts, SpatialRefs, Units and DataTemplates in that order.
		/// FormatXDO finds these lists by position, so the order of these appends must not change.
		/// </summary>
		public bool FormatToXmlFile(String fileName)
        {
			XmlDocument pDoc = new XmlDocument();
			XmlElement pRootEle = pDoc.CreateElement("UdxDeclaration"); ;
			pDoc.AppendChild(pRootEle);
			XmlElement pUdxElement = pDoc.CreateElement("UdxNode"); ;
			pRootEle.AppendChild(pUdxElement);
			XmlElement pSemanticEle = pDoc.CreateElement("SemanticAttachment");
			pRootEle.AppendChild(pSemanticEle);
			XmlElement pConceptElementRoot = pDoc.CreateElement("Concepts");
			pSemanticEle.AppendChild(pConceptElementRoot);
			XmlElement pSpatialRefElementRoot = pDoc.CreateElement("SpatialRefs");
			pSemanticEle.AppendChild(pSpatialRefElementRoot);
			XmlElement pUnitElementRoot = pDoc.CreateElement("Units");
			pSemanticEle.AppendChild(pUnitElementRoot);
			XmlElement pTemplateElementRoot = pDoc.CreateElement("DataTemplates");
			pSemanticEle.AppendChild(pTemplateElementRoot);
			int childCount = getChildNodeCount();
			for (int i = 0; i < childCount; i++)
			{
				// Top-level children are written in index order; FormatXDO handles everything
				// below them.
				UdxNodeSchema pCurNode = getChildNode(i);
				FormatXDO(pCurNode, pUdxElement, pRootEle);
			}
			// Removal happens only after every node is written; dropping the attachment earlier
			// would leave no second child, and FormatXDO would build a fresh one.
			if (pConceptElementRoot.ChildNodes.Count == 0 && pSpatialRefElementRoot.ChildNodes.Count == 0 && pUnitElementRoot.ChildNodes.Count == 0 && pTemplateElementRoot.ChildNodes.Count == 0)
			{
				pDoc.DocumentElement.RemoveChild(pSemanticEle);
			}
			pDoc.Save(fileName);
			return true;
        }

		/// <summary>
		/// Same parse as LoadFromXmlFile, taking the XML text itself instead of a path.
		/// </summary>
		public bool LoadFromXmlStream( String xmlStr){
			XmlDocument pDoc = new XmlDocument();
			pDoc.LoadXml(xmlStr);
			XmlElement pRoot = pDoc.DocumentElement;
			pRoot = (XmlElement)pRoot.ChildNodes[0];
			int childCount = pRoot.ChildNodes.Count;
			for (int i = 0; i < childCount; i++)
			{
				ParseXDO(this, (XmlElement)pRoot.ChildNodes[i]);
			}

			XmlElement pSemanticAttachment = (XmlElement)pDoc.DocumentElement.ChildNodes[1];
			if (pSemanticAttachment != null)
			{
				childCount = pSemanticAttachment.ChildNodes.Count;
				for (int i = 0; i < childCount; i++)
				{
					XmlElement pTemp = (XmlElement)pSemanticAttachment.ChildNodes[i];
					String tempName = pTemp.Name;
					if (tempName == "Concepts")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String conceptId = it.GetAttribute("conceptId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyConceptTag(conceptId);
						}
						continue;
					}

					if (tempName == "SpatialRefs")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String spatialRefId = it.GetAttribute("spatialRefId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifySpatialReferenceTag(spatialRefId);
						}
						continue;
					}

					if (tempName == "Units")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String unitId = it.GetAttribute("unitId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyUnitTag(unitId);
						}
						continue;
					}

					if (tempName == "DataTemplates")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String dataTemplateId = it.GetAttribute("dataTemplateId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyDataTemplateTag(dataTemplateId);
						}
						continue;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the same document as FormatToXmlFile and returns it through xmlStr; no XML
		/// declaration node is created, so the text starts directly with the UdxDeclaration
		/// element.
		/// </summary>
		public bool FormatToXmlStream( ref String xmlStr){
			XmlDocument pDoc = new XmlDocument();
			XmlElement pRootEle = pDoc.CreateElement("UdxDeclaration"); ;
			pDoc.AppendChild(pRootEle);
			XmlElement pUdxElement = pDoc.CreateElement("UdxNode"); ;
			pRootEle.AppendChild(pUdxElement);
			XmlElement pSemanticEle = pDoc.CreateElement("SemanticAttachment");
			pRootEle.AppendChild(pSemanticEle);
			XmlElement pConceptElementRoot = pDoc.CreateElement("Concepts");
			pSemanticEle.AppendChild(pConceptElementRoot);
			XmlElement pSpatialRefElementRoot = pDoc.CreateElement("SpatialRefs");
			pSemanticEle.AppendChild(pSpatialRefElementRoot);
			XmlElement pUnitElementRoot = pDoc.CreateElement("Units");
			pSemanticEle.AppendChild(pUnitElementRoot);
			XmlElement pTemplateElementRoot = pDoc.CreateElement("DataTemplates");
			pSemanticEle.AppendChild(pTemplateElementRoot);
			int childCount = getChildNodeCount();
			for (int i = 0; i < childCount; i++)
			{
				UdxNodeSchema pCurNode = getChildNode(i);
				FormatXDO(pCurNode, pUdxElement, pRootEle);
			}
			if (pConceptElementRoot.ChildNodes.Count == 0 && pSpatialRefElementRoot.ChildNodes.Count == 0 && pUnitElementRoot.ChildNodes.Count == 0 && pTemplateElementRoot.ChildNodes.Count == 0)
			{
				pDoc.DocumentElement.RemoveChild(pSemanticEle);
			}
			xmlStr = pDoc.InnerXml;
			return true;
		}

		/// <summary>
		/// Parses from an element that plays the role of the document element: its first child is
		/// the node container and its second the optional attachment. FormatToXmlElement nests its
		/// UdxDeclaration inside the element it is given, so to read that output back, pass the
		/// UdxDeclaration child rather than the outer element.
		/// </summary>
		public bool LoadFromXmlElement(XmlElement rootEle){
			XmlElement pRoot = rootEle;
			pRoot = (XmlElement)pRoot.ChildNodes[0];
			int childCount = pRoot.ChildNodes.Count;
			for (int i = 0; i < childCount; i++)
			{
				ParseXDO(this, (XmlElement)pRoot.ChildNodes[i]);
			}

			XmlElement pSemanticAttachment = (XmlElement)rootEle.ChildNodes[1];
			if (pSemanticAttachment != null)
			{
				childCount = pSemanticAttachment.ChildNodes.Count;
				for (int i = 0; i < childCount; i++)
				{
					XmlElement pTemp = (XmlElement)pSemanticAttachment.ChildNodes[i];
					String tempName = pTemp.Name;
					if (tempName == "Concepts")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String conceptId = it.GetAttribute("conceptId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyConceptTag(conceptId);
						}
						continue;
					}

					if (tempName == "SpatialRefs")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String spatialRefId = it.GetAttribute("spatialRefId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifySpatialReferenceTag(spatialRefId);
						}
						continue;
					}

					if (tempName == "Units")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String unitId = it.GetAttribute("unitId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyUnitTag(unitId);
						}
						continue;
					}

					if (tempName == "DataTemplates")
					{
						foreach (XmlElement it in pTemp.ChildNodes)
						{
							String nodeId = it.GetAttribute("nodeId");
							String dataTemplateId = it.GetAttribute("dataTemplateId");
							UdxNodeSchema pNode = getNodeWithId(nodeId);
							if (pNode != null) pNode.getDescription().modifyDataTemplateTag(dataTemplateId);
						}
						continue;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Appends a UdxDeclaration subtree under xmlElement, creating nodes through the element's
		/// owner document so they can be inserted there; anything xmlElement already holds stays in
		/// place.
		/// </summary>
		public bool FormatToXmlElement(ref XmlElement xmlElement){
			XmlDocument pDoc = xmlElement.OwnerDocument;
			XmlElement pRootEle = pDoc.CreateElement("UdxDeclaration");
			xmlElement.AppendChild(pRootEle);
			XmlElement pUdxElement = pDoc.CreateElement("UdxNode"); ;
			pRootEle.AppendChild(pUdxElement);
			XmlElement pSemanticEle = pDoc.CreateElement("SemanticAttachment");
			pRootEle.AppendChild(pSemanticEle);
			XmlElement pConceptElementRoot = pDoc.CreateElement("Concepts");
			pSemanticEle.AppendChild(pConceptElementRoot);
			XmlElement pSpatialRefElementRoot = pDoc.CreateElement("SpatialRefs");
			pSemanticEle.AppendChild(pSpatialRefElementRoot);
			XmlElement pUnitElementRoot = pDoc.CreateElement("Units");
			pSemanticEle.AppendChild(pUnitElementRoot);
			XmlElement pTemplateElementRoot = pDoc.CreateElement("DataTemplates");
			pSemanticEle.AppendChild(pTemplateElementRoot);
			int childCount = getChildNodeCount();
			for (int i = 0; i < childCount; i++)
			{
				UdxNodeSchema pCurNode = getChildNode(i);
				FormatXDO(pCurNode, pUdxElement, pRootEle);
			}
			if (pConceptElementRoot.ChildNodes.Count == 0 && pSpatialRefElementRoot.ChildNodes.Count == 0 && pUnitElementRoot.ChildNodes.Count == 0 && pTemplateElementRoot.ChildNodes.Count == 0)
			{
				// Removed from pRootEle rather than from the document element, since here the
				// declaration sits inside another element.
				pRootEle.RemoveChild(pSemanticEle);
			}

			return true;
		}

		/// <summary>
		/// Adds one child under containerNode for an XML element, using the description attribute
		/// as the node info string. An empty or missing type attribute marks a template reference:
		/// the node is created as EDTKT_NODE, its data template tag is set from externalId, and any
		/// nested elements are not read.
		/// </summary>
		private void ParseXDO(UdxNodeSchema containerNode, XmlElement element)
		{
			String name = element.GetAttribute("name");
			String description = element.GetAttribute("description");
			String type = element.GetAttribute("type");
			if (type == "")
			{
				//模板
				ESchemaNodeType templateNodeType = ESchemaNodeType.EDTKT_NODE;
				UdxNodeSchema pNode = containerNode.addChildNode(name, templateNodeType, description);
				String externalId = element.GetAttribute("externalId");
				pNode.getDescription().modifyDataTemplateTag(externalId);
				return;
			}
			ESchemaNodeType thisNodeType = UdxNodeDescription.String2SchemaNodeType(type);
			UdxNodeSchema pCurNode = containerNode.addChildNode(name, thisNodeType, description);
			// Node, list, map and table kinds hold children and are parsed recursively; every
			// other kind is a leaf whose nested elements are ignored.
			switch (thisNodeType)
			{
				case ESchemaNodeType.EDTKT_NODE:
				case ESchemaNodeType.EDTKT_LIST:
				case ESchemaNodeType.EDTKT_MAP:
				case ESchemaNodeType.EDTKT_TABLE:
					{
						int childCount = element.ChildNodes.Count;
						for (int i = 0; i < childCount; i++)
						{
							ParseXDO(pCurNode, (XmlElement)element.ChildNodes[i]);
						}
					}
					break;
				default:
					{
					}
					break;
			}
		}

		/// <summary>
		/// Appends one UdxNode element for pNode under element, records its non-empty tags in the
		/// attachment under rootElement, then recurses into children of container kinds. Tags are
		/// keyed by node name, which is what getNodeWithId matches on loading. Every node gets a
		/// type attribute and no externalId, so a node read through the template path is written
		/// back with its kind, and on reload its template tag comes from the DataTemplates list.
		/// </summary>
		private void FormatXDO(UdxNodeSchema pNode, XmlElement element, XmlElement rootElement)
		{
			ESchemaNodeType thisNodeType = pNode.getDescription().getKernelType();
			String nodeName = pNode.getName();
			String nodeTypeStr = UdxNodeDescription.SchemaNodeType2String(thisNodeType);
			String nodeDescription = pNode.getDescription().getNodeDescription();
			XmlDocument pDoc = element.OwnerDocument;
			XmlElement pTemEle = pDoc.CreateElement("UdxNode");
			element.AppendChild(pTemEle);
			pTemEle.SetAttribute("name", nodeName);
			pTemEle.SetAttribute("type", nodeTypeStr);
			pTemEle.SetAttribute("description", nodeDescription);
			// The attachment is expected as the root's second child with its four lists at
			// positions 0 to 3 in the order the callers create them; when absent it is rebuilt
			// with that same layout and appended to rootElement.
			XmlElement pSemanticE = (XmlElement)rootElement.ChildNodes[1];
			XmlElement pC = null;
			XmlElement pSR = null;
			XmlElement pU = null;
			XmlElement pT = null;
			if (pSemanticE == null)
			{
				pSemanticE = pDoc.CreateElement("SemanticAttachment"); ;
				rootElement.AppendChild(pSemanticE);
				pC = pDoc.CreateElement("Concepts");
				pSemanticE.AppendChild(pC);
				pSR = pDoc.CreateElement("SpatialRefs");
				pSemanticE.AppendChild(pSR);
				pU = pDoc.CreateElement("Units");
				pSemanticE.AppendChild(pU);
				pT = pDoc.CreateElement("DataTemplates");
				pSemanticE.AppendChild(pT);
			}
			else
			{
				pC = (XmlElement)pSemanticE.ChildNodes[0];
				pSR = (XmlElement)pSemanticE.ChildNodes[1];
				pU = (XmlElement)pSemanticE.ChildNodes[2];
				pT = (XmlElement)pSemanticE.ChildNodes[3];
			}
			String conceptTag = pNode.getDescription().getConceptTag();
			String sTag = pNode.getDescription().getSpatialReferencefTag();
			String uTag = pNode.getDescription().getUnitTag();
			String tTag = pNode.getDescription().getDataTemplateTag();

			// An empty tag means none, so nothing is written for it; each present tag becomes one
			// entry pairing the node name with the tag value.
			if (conceptTag != "")
			{
				XmlElement pTemp = pDoc.CreateElement("Concept");
				pC.AppendChild(pTemp);
				pTemp.SetAttribute("nodeId", nodeName);
				pTemp.SetAttribute("conceptId", conceptTag);
			}

			if (sTag != "")
			{
				XmlElement pTemp = pDoc.CreateElement("SpatialRef");
				pSR.AppendChild(pTemp);
				pTemp.SetAttribute("nodeId", nodeName);
				pTemp.SetAttribute("spatialRefId", sTag);
			}

			if (uTag != "")
			{
				XmlElement pTemp = pDoc.CreateElement("Unit");
				pU.AppendChild(pTemp);
				pTemp.SetAttribute("nodeId", nodeName);
				pTemp.SetAttribute("unitId", uTag);
			}

			if (tTag != "")
			{
				XmlElement pTemp = pDoc.CreateElement("DataTemplate");
				pT.AppendChild(pTemp);
				pTemp.SetAttribute("nodeId", nodeName);
				pTemp.SetAttribute("dataTemplateId", tTag);
			}
			// Same container kinds as ParseXDO, so writing and reading recurse into the same
			// nodes.
			switch (thisNodeType)
			{
				case ESchemaNodeType.EDTKT_NODE:
				case ESchemaNodeType.EDTKT_LIST:
				case ESchemaNodeType.EDTKT_MAP:
				case ESchemaNodeType.EDTKT_TABLE:
					{
						int childCount = pNode.getChildNodeCount();
						for (int i = 0; i < childCount; i++)
						{
							UdxNodeSchema pChildNode = pNode.getChildNode(i);
							FormatXDO(pChildNode, pTemEle, rootElement);
						}
					}
					break;
				default:
					{
					}
					break;
			}
		}

		/// <summary>
		/// Depth-first search for the first node whose name equals pNodeId, starting below this
		/// root when pParent is null. Each child is compared before its own subtree, and that
		/// subtree is searched before the next sibling: if the root holds A with a child X and then
		/// a sibling X, A's X is returned. The root itself is never compared.
		/// </summary>
		private UdxNodeSchema getNodeWithId(String pNodeId, UdxNodeSchema pParent = null)
		{
			if (pParent == null) pParent = this;
			int count = pParent.getChildNodeCount();
			for (int i = 0; i < count; i++)
			{
				UdxNodeSchema pNode = pParent.getChildNode(i);
				String name = pNode.getName();
				if (name == pNodeId)
				{
					return pNode;
				}
				pNode = getNodeWithId(pNodeId, pNode);
				if (pNode != null)
				{
					return pNode;
				}
			}
			return null;
		}
		#endregion
    }

    /// <summary>
    /// A concept with an ID, name and URN plus its localizations and classifiers; lookups and
    /// removals scan the lists in order and act on the first match.
    /// </summary>
    public class ConceptClass
    {
        internal String id;
        internal String name;
        internal String urn;
        /// <summary>
        /// Both lists are created with the instance, so Localizations and Classifers are non-null
        /// on a new concept.
        /// </summary>
        internal List<LocalizationClass> localizations = new List<LocalizationClass>();
        internal List<ClassiferClass> classifers = new List<ClassiferClass>();
        public ConceptClass()
        {

        }

        public string ID
        {
            set { id = value; }
            get { return id; }
        }

        public string NAME
        {
            set { name = value; }
            get { return name; }
        }
        public string URN
        {
            set { urn = value; }
            get { return urn; }
        }
        public List<LocalizationClass> Localizations
        {
            get { return localizations; }
        }
        public List<ClassiferClass> Classifers
        {
            get { return classifers; }
        }

        /// <summary>
        /// Returns the first localization whose Local equals lenum, or null when none matches. Any
        /// exception during the scan, such as from a null entry, is caught and also reported as
        /// null.
        /// </summary>
        public LocalizationClass ReturnLocalization(LocalizationEnum lenum)
        {
            try
            {
                if (localizations.Count < 1) return null;
                foreach (LocalizationClass item in localizations)
                {
                    if (item.Local == lenum)
                    {
                        return item;
                    }
                }
                return null;
            }
            catch (System.Exception)
            {

                return null;
            }

        }

        /// <summary>
        /// Removes only the first matching localization; returning straight after Remove ends the
        /// foreach, so the list is not enumerated again after it changes.
        /// </summary>
        public Boolean RemoveLocalization(LocalizationEnum lenum)
        {
            try
            {
                if (localizations.Count < 1) return false;
                foreach (LocalizationClass item in localizations)
                {
                    if (item.Local == lenum)
                    {
                        return localizations.Remove(item);
                    }
                }
                return false;
            }
            catch (System.Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Null items are ignored, so the lookups never meet a null entry added through this
        /// method.
        /// </summary>
        public void AddLocalization(LocalizationClass item)
        {
            if (item == null) return;
            localizations.Add(item);
        }
        public void AddClassifer(ClassiferClass item)
        {
            if (classifers == null) return;
            classifers.Add(item);
        }

        /// <summary>
        /// Compares IDs by string value and removes the first classifier matching m_id; false means
        /// no match, an empty list, or an exception during the scan.
        /// </summary>
        public Boolean RemoveClassifer(String m_id)
        {
            try
            {
                if (classifers.Count < 1) return false;
                foreach (ClassiferClass item in classifers)
                {
                    if (item.ID == m_id)
                    {
                        return classifers.Remove(item);
                    }
                }
                return false;
            }
            catch (System.Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Returns the first classifier whose ID equals id, or null if none does or the scan
        /// throws.
        /// </summary>
        public ClassiferClass ReturnClassifer(String id)
        {
            try
            {
                if (classifers.Count < 1) return null;
                foreach (ClassiferClass item in classifers)
                {
                    if (item.ID == id)
                    {
                        return item;
                    }
                }
                return null;
            }
            catch (System.Exception)
            {

                return null;
            }
        }
    }

    /// <summary>
    /// A classifier whose public ID is read-only and supplied to the constructor, with its own
    /// localization list handled the same way as in ConceptClass.
    /// </summary>
    public class ClassiferClass
    {
        internal String id;
        internal List<LocalizationClass> localizations = new List<LocalizationClass>();
        public ClassiferClass(String m_id)
        {
            id = m_id;
        }

        public string ID
        {
            get { return id; }
        }
        public List<LocalizationClass> Localizations
        {
            get { return localizations; }
        }
        /// <summary>
        /// First localization matching lenum, or null when none matches or the scan throws.
        /// </summary>
        public LocalizationClass ReturnLocalization(LocalizationEnum lenum)
        {
            try
            {
                if (localizations.Count < 1) return null;
                foreach (LocalizationClass item in localizations)
                {
                    if (item.Local == lenum)
                    {
                        return item;
                    }
                }
                return null;
            }
            catch (System.Exception)
            {

                return null;
            }

        }

        /// <summary>
        /// Removes the first match only, ending the loop at once so the list is not enumerated
        /// after the change.
        /// </summary>
        public Boolean RemoveLocalization(LocalizationEnum lenum)
        {
            try
            {
                if (localizations.Count < 1) return false;
                foreach (LocalizationClass item in localizations)
                {
                    if (item.Local == lenum)
                    {
                        return localizations.Remove(item);
                    }
                }
                return false;
            }
            catch (System.Exception)
            {

                return false;
            }
        }

        public void AddLocalization(LocalizationClass item)
        {
            if (item == null) return;
            localizations.Add(item);
        }
    }
    /// <summary>
    /// A concept namespace with an ID, a name and a description, grouping concepts that are found
    /// and removed by ID.
    /// </summary>
    public class ConceptNS
    {
        internal String id;
        internal String wkname;
        internal String description;
        internal List<ConceptClass> concepts = new List<ConceptClass>();
        public ConceptNS()
        {
        }

        public string ID
        {
            set { id = value; }
            get { return id; }
        }
        public string WKName
        {
            set { wkname = value; }
            get { return wkname; }
        }
        public string Description
        {
            set { description = value; }
            get { return description; }
        }
        public List<ConceptClass> Concepts
        {
            get { return concepts; }
        }
        /// <summary>
        /// Null concepts are skipped.
        /// </summary>
        public void AddConcept(ConceptClass item)
        {
            if (item == null) return;
            concepts.Add(item);
        }
        /// <summary>
        /// Removes the first concept whose ID equals m_id; false when none matches, the list is
        /// empty, or the scan throws.
        /// </summary>
        public Boolean RemoveConcept(String m_id)
        {
            try
            {
                if (concepts.Count < 1) return false;
                foreach (ConceptClass item in concepts)
                {
                    if (item.ID == m_id) return concepts.Remove(item);
                }
                return false;
            }
            catch (System.Exception)
            {

                return false;
            }
        }
        /// <summary>
        /// Returns the first concept with a matching ID, or null when none matches or the scan
        /// throws.
        /// </summary>
        public ConceptClass ReturnConcept(String m_id)
        {
            try
            {
                if (concepts.Count < 1) return null;
                foreach (ConceptClass item in concepts)
                {
                    if (item.ID == m_id) return item;
                }
                return null;
            }
            catch (System.Exception)
            {

                return null;
            }

        }

    }

}
