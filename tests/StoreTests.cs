using System;
using System.Collections.Generic;
using System.Linq;
using Ralrania.AmazonInterface;
using UnityEngine;
using UnityEngine.Purchasing;
using VelveZo.InAppPurchases;
using Xunit;

/// <summary>
/// Tickets, store and outside services: PlayFab, in-app purchases, ads, analytics, S3 location.
/// </summary>
public class StoreTests : EngineTest
{
    // Job 12: where bundles live, from the account's bucket and its region's real endpoint.
    [Fact]
    public void S3UrlComesFromBucketAndRegion()
    {
        var account = new AmazonS3AccountInformation();
        JsonUtility.FromJsonOverwrite("{\"_bucketName\":\"Deploy\",\"_regionEndpoint\":\"EUWest1\"}", account);
        Assert.Equal("eu-west-1", account.regionEndpoint.SystemName);

        string old = Environment.GetEnvironmentVariable("S3_ROOT_URL");
        try
        {
            Environment.SetEnvironmentVariable("S3_ROOT_URL", null);
            Assert.Equal("https://s3-eu-west-1.amazonaws.com/examplestudio.examplegame.deploy-us-west-1/", account.bucketEnum.ToUrl(account.regionEndpoint.SystemName));
            Environment.SetEnvironmentVariable("S3_ROOT_URL", "http://localhost:8000/{0}/");
            Assert.Equal("http://localhost:8000/eu-west-1/examplestudio.examplegame.deploy-us-west-1/", account.bucketEnum.ToUrl(account.regionEndpoint.SystemName));
        }
        finally { Environment.SetEnvironmentVariable("S3_ROOT_URL", old); }

        account.continentCode = "OC";
        Assert.Equal("examplestudio.examplegame.deploy-ap-southeast-2", account.GetBucketNameUsingAutomaticRegionDetection());
        Assert.Equal("examplestudio.examplegame.dev4", BucketEnum.Kevin.ToBucketName());
    }

    // The shipped catalogue registers its products with the store, which lists them once initialised.
    [Fact]
    public void CatalogueProductsAreListedByTheStore()
    {
        var manager = new PurchasingManager(Resources.Load<ProductDatabase>("RalraniaProductDatabase"));
        Assert.Null(manager.GetAllProductInfo());
        Engine.Step(2);
        var info = manager.GetAllProductInfo();
        Assert.Equal(new[] { "tickets2", "tickets5", "seasonOnePass" }, info.Select(i => i.productID));
        Assert.Equal("$0.99", info[0].productMetadata.localizedPriceString);
    }
}
