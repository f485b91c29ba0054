// MapController imports this namespace (using Network.Models;) but takes no type from it; Friend,
// the one network model, stays in the global namespace where its other users find it.
namespace Network.Models
{
}
