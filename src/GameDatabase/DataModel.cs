// UpgradeBuildingOverlay and FinishBuildingOverlay import these namespaces; their types are global.
namespace GameDatabase.DataModel
{
}
