// Framework namespaces that DebuggingGUI, RankingWidget, PopUpSettings and PopupSeasonCompetition
// import but take nothing from.
namespace Core.Pooling
{
}

namespace Core.PlayerData
{
}

namespace Core.Logging.TensLogger
{
}

namespace UI.Utils
{
}
