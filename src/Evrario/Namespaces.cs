// The SDK's adventure helpers: LivesManager imports the namespace; this game uses no type from it.
namespace Evrario.Adventure.Utils
{
}
