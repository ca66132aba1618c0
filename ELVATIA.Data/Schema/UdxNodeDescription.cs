/*
 * Holds the kernel type and free-text description of one schema node, plus four optional tags that
 * start as empty strings and change only through their modify methods. Two static helpers turn an
 * ESchemaNodeType into its enum member name and parse that name back.
 */
using System;

namespace ELVATIA.Data.Schema
{
	public class UdxNodeDescription
	{
		private ESchemaNodeType mKernelType;
		private String mNodeDescription;
		/// <summary>
		/// The tags start as "" rather than null, so a getter called before its modify method
		/// returns an empty string.
		/// </summary>
		private String mConceptTag = "";
		private String mSpatialReferenceTag = "";
		private String mUnitTag = "";
		private String mDataTemplateTag = "";

		public UdxNodeDescription(ESchemaNodeType pKernelType, String pDescription)
		{
			mKernelType = pKernelType;
			mNodeDescription = pDescription;
		}

		public ESchemaNodeType getKernelType(){
			return mKernelType;
		}

		public String getNodeDescription(){
			return mNodeDescription;
		}

		public String getConceptTag(){
			return mConceptTag;
		}

		public void modifyConceptTag(String pTag){
			mConceptTag = pTag;
		}

		public String getSpatialReferencefTag(){
			return mSpatialReferenceTag;
		}

		public void modifySpatialReferenceTag(String pTag){
			mSpatialReferenceTag = pTag;
		}

		public String getUnitTag(){
			return mUnitTag;
		}

		public void modifyUnitTag(String pTag){
			mUnitTag = pTag;
		}

		public String getDataTemplateTag(){
			return mDataTemplateTag;
		}

		public void modifyDataTemplateTag(String pTag){
			mDataTemplateTag = pTag;
		}

		//! the type is written under the name of its ESchemaNodeType value, e.g. "EDTKT_REAL_LIST"
		public static ESchemaNodeType String2SchemaNodeType(String pTypeStr){
			// Enum.Parse is case-sensitive here. It throws ArgumentException for a name that isn't
			// a member and ArgumentNullException for null. A numeric string such as "3" is
			// accepted as that underlying value.
			return (ESchemaNodeType)Enum.Parse(typeof(ESchemaNodeType), pTypeStr);
		}

		public static String SchemaNodeType2String(ESchemaNodeType pType){
			// For a named member this is the inverse of String2SchemaNodeType, so a type written
			// here reads back to the same value.
			return pType.ToString();
		}
	}
}
