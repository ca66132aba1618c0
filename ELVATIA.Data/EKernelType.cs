namespace ELVATIA.Data
{
  /*
   * @class:EKernelType
   * @desc:the id of kernel type
   */
  /// <summary>
  /// the id of kernel types,this id indicates the type of a value
  /// a type with a id in 'ELVATIA.Data.Schema'  indicates it is 
  /// only a node whose type is also described as this type.   
  /// </summary>
  public enum EKernelType
  {
    /// <summary>
    /// Zero stands for no type; bit 0 is never used, so every real type has at least one bit from 1
    /// to 10 set.
    /// </summary>
    EKT_NULL          = 0,      /* unknown */
    EKT_INT           = (1<<1), /* signed 64-bit integer */
    EKT_REAL          = (1<<2), /* 64-bit IEEE754 floating-point number */
    EKT_STRING        = (1<<3), /* character string, simple or structured */
    EKT_VECTOR2       = (1<<4), /* simple array of 2 signe 64-bit integers */
    EKT_VECTOR3       = (1<<5), /* simple array of 3 signe 64-bit integers */
    EKT_VECTOR4       = (1<<6), /* simple array of 4 signe 64-bit integers */
    EKT_NODE          = (1<<7), /* set of zero or more named child nodes of arbitrary type, may be ordered */
    EKT_LIST          = (1<<8), /* collection of zero or more child nodes of identical type, always ordered */ 
    EKT_MAP           = (1<<9), /* collection of zero or more key-value pairs with key of type int or string */ 
    EKT_TABLE         = (1<<10),/* B.table! */
    
    /// <summary>
    /// List types combine the element flag with EKT_LIST, so EKT_INT_LIST is 2|256 = 258, and
    /// masking off EKT_LIST gives back the element type.
    /// </summary>
    EKT_INT_LIST      = EKT_INT|EKT_LIST,
    EKT_REAL_LIST     = EKT_REAL|EKT_LIST,
    EKT_STRING_LIST   = EKT_STRING|EKT_LIST,
    EKT_VECTOR2_LIST  = EKT_VECTOR2|EKT_LIST,
    EKT_VECTOR3_LIST  = EKT_VECTOR3|EKT_LIST,
    EKT_VECTOR4_LIST  = EKT_VECTOR4|EKT_LIST,                
  /// <summary>
  /// This is a count, not a flag: 11 single types plus 6 list types make 17. Keep it in step when
  /// members change.
  /// </summary>
  EKT_COUNT           = 17
  }
}
