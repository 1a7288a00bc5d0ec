// Stand-in for the store plugins' namespaces (Stores): PopUpSettings imports it; the store stand-ins of this folder need nothing in it.
namespace Stores
{
}
