/*
 * Product kinds and result codes for in-app purchases; Successful is zero and Failed is minus one
 * in both result enums.
 */
namespace ixreLia.IAPs
{
  public enum IAPType
  {
    Unknown,
    Durable,
    Consumable,
    Subscription
  }

  public enum PurchaseResult
  {
    Deferred = -3,
    InvalidProductId = -2,
    Failed = -1,
    Successful = 0,
    AlreadyPurchased = 1
  }

  public enum RequestResult
  {
    Failed = -1,
    Successful = 0
  }
}
