namespace Ralrania.PlayFabInterface.Inventory
{
}
