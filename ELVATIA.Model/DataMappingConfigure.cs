/*
 * Declares an empty model class whose only member is a parameterless constructor.
 */
using System.Net.Sockets;

namespace ELVATIA.Model
{
	public class DataMappingConfigure
	{
		public DataMappingConfigure()
	    {
	    }
	}
}
