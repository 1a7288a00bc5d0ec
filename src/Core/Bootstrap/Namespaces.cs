// Framework namespaces that TensBootstrap and ChallengeScreen import but take nothing from.
namespace Core.AssetBundleRunTimeRestoration
{
}

namespace Core.Backend
{
}

namespace Core.IAPBundles
{
}

namespace Core.SmartReward
{
}
