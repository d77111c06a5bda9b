/*
 * Hands the serialized S3 and Cognito account settings and the region-detection flag to the asset
 * bundle manifest singleton when this behaviour wakes, and again after every soft or hard game
 * reload.
 */
using Ralrania;
using Ralrania.AmazonInterface;
using VelveZo.AssetBundleManagement;
using VelveZo.Core;
using UnityEngine;
using Amazon;

public class AssetBundleInitializer : NSSingletonBehaviour<AssetBundleInitializer>
{
	[SerializeField]
	AmazonS3AccountInformation _s3AccountInformation;
	[SerializeField]
	AmazonCognitoAccountInformation _cognitoAccountInformation;
	[SerializeField]
	bool _useAutomaticRegionDetection;

	protected override void Awake ()
	{
		base.Awake();

		Initialize();
	}

	public static void Initialize()
	{
		Singleton<AssetBundleManifestSingleton>.instance.Initialize(instance._s3AccountInformation, instance._cognitoAccountInformation, instance._useAutomaticRegionDetection);

		// Each handler is removed before it is added, so calling Initialize again, including from
		// a reload, never subscribes it twice.
		RalraniaGameReloader.OnSoftReload -= Initialize;
		RalraniaGameReloader.OnSoftReload += Initialize;

		RalraniaGameReloader.OnHardReload -= Initialize;
		RalraniaGameReloader.OnHardReload += Initialize;
	}
}
