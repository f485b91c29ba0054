// NetworkController imports this namespace (using Stores;) but takes no type from it; the store
// code (StoreController, PurchaseHandler) is in the global namespace where its users find it.
namespace Stores
{
}
