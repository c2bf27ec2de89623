/*
 * Declares an iOS class in the geofencing namespace with no members.
 */
namespace ixreLia.Geofencing {
	public class iOS {
		
	}
}
