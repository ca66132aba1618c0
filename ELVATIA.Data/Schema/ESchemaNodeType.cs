namespace ELVATIA.Data.Schema
{
  /*
   * @class:ESchemaNodeType
   * @desc:the aliases of EKernelType
   */

  /// <summary>
  /// The type of schema is a alias of EKernelType.
  /// the id of kernel type indicates the type of a value
  /// a type with a id in 'ELVATIA.Data.Schema'  indicates it is 
  /// only a node whose type is also described as this type.   
  /// </summary>
    
  public enum ESchemaNodeType
  {

    /// <summary>
    /// Values match EKernelType bit for bit, so casting the integer between the two enums maps each
    /// member to its namesake. Change both together. Unlike EKernelType, there is no zero or count
    /// member.
    /// </summary>
    EDTKT_INT           = (1<<1), /* signed 64-bit integer */
    EDTKT_REAL          = (1<<2), /* 64-bit IEEE754 floating-point number */
    EDTKT_STRING        = (1<<3), /* character string, simple or structured */
    EDTKT_VECTOR2       = (1<<4), /* simple array of 2 signe 64-bit integers */
    EDTKT_VECTOR3       = (1<<5), /* simple array of 3 signe 64-bit integers */
    EDTKT_VECTOR4       = (1<<6), /* simple array of 4 signe 64-bit integers */
    EDTKT_NODE          = (1<<7), /* set of zero or more named child nodes of arbitrary type, may be ordered */
    EDTKT_LIST          = (1<<8), /* collection of zero or more child nodes of identical type, always ordered */ 
    EDTKT_MAP           = (1<<9), /* collection of zero or more key-value pairs with key of type int or string */ 
    EDTKT_TABLE         = (1<<10),/* B.table! */
    
    /// <summary>
    /// A list type is the element flag ORed with the list flag, e.g. 2|256 = 258.
    /// </summary>
    EDTKT_INT_LIST      = EDTKT_INT|EDTKT_LIST,
    EDTKT_REAL_LIST     = EDTKT_REAL|EDTKT_LIST,
    EDTKT_STRING_LIST   = EDTKT_STRING|EDTKT_LIST,
    EDTKT_VECTOR2_LIST  = EDTKT_VECTOR2|EDTKT_LIST,
    EDTKT_VECTOR3_LIST  = EDTKT_VECTOR3|EDTKT_LIST,
    EDTKT_VECTOR4_LIST  = EDTKT_VECTOR4|EDTKT_LIST
  }
}
