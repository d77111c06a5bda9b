/*
 * Database asset of shot entries, creatable from the asset menu, whose shared instance is reached
 * through main, which passes the static backing field by reference to SingletonAsset.getMain.
 */
using UnityEngine;
using VelveZo.Core.Database;

[CreateAssetMenu(menuName = "Ralrania/Ralrania Shot Database", order = 0)]
public class RalraniaShotDatabase : SingletonDatabase<RalraniaShotEntry>{
    public static RalraniaShotDatabase main
    {
        get
        {
            return VelveZo.Core.SingletonAsset.getMain<RalraniaShotDatabase>(ref _main);
        }
    }

    private static RalraniaShotDatabase _main = null;
}
