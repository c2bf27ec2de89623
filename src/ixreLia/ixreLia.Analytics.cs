/*
 * Connection states with implicit values zero (Initializing) through four (Connected).
 */
namespace ixreLia
{
  public enum ConnectionState
  {
    Initializing,
    NotAvailable,
    NotConnected,
    LimitedAccess,
    Connected
  }
}
