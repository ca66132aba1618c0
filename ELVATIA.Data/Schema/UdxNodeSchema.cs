/*
 * Builds a tree of schema nodes, each holding a name, a UdxNodeDescription and an ordered list of
 * children. Children are created only by addChildNode, which gives each one this node as its
 * parent. They are reached by index in insertion order and can be removed by reference or by
 * index.
 */
using System;
using System.Collections.Generic;

namespace ELVATIA.Data.Schema
{
	public class UdxNodeSchema
	{
		protected UdxNodeSchema mParentNode;
		protected String mName;
		protected UdxNodeDescription mDescription;
		protected List<UdxNodeSchema> mChildNodes = new List<UdxNodeSchema>();

		public UdxNodeSchema(UdxNodeSchema pParent, String pName, UdxNodeDescription pDescription)
		{
			mParentNode = pParent;
			mName = pName;
			mDescription = pDescription;
		}

		public String getName(){
			return mName;
		}

		public UdxNodeDescription getDescription(){
			return mDescription;
		}

		public Int32 getChildNodeCount(){
			return mChildNodes.Count;
		}

		public UdxNodeSchema getChildNode(Int32 idx){
			return mChildNodes[idx];
		}

		public UdxNodeSchema addChildNode(String pName, UdxNodeDescription pDescription){
			UdxNodeSchema pNode = new UdxNodeSchema(this, pName, pDescription);
			mChildNodes.Add(pNode);
			return pNode;
		}

		/// <summary>
		/// Shortcut that wraps the type and info in a new UdxNodeDescription. Without an info
		/// argument the description is "".
		/// </summary>
		public UdxNodeSchema addChildNode(String pName, ESchemaNodeType pNodeType, String pNodeInfo = ""){
			return addChildNode(pName, new UdxNodeDescription(pNodeType, pNodeInfo));
		}

		public bool removeChildNode(UdxNodeSchema pNode){
			// Matches by reference, since this class doesn't override Equals. Only the first match
			// is removed, and the result is false when the node isn't a child.
			return mChildNodes.Remove(pNode);
		}

		public bool removeChildNode(Int32 idx){
			// Unlike getChildNode, an out-of-range index returns false instead of throwing. A
			// removal shifts the later children down by one index.
			if (idx < 0 || idx >= mChildNodes.Count) return false;
			mChildNodes.RemoveAt(idx);
			return true;
		}
	}
}
