using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZENRILIO.Base;
using ZENRILIO.Constants;
using ZENRILIO.Extensions;
using ZENRILIO.Generics;

namespace ZALMEZO.Tests;

public class ZenrilioExtensionsTests
{
    [Fact]
    public void ToEncrypt_RoundTripsWithTheKey_AndToDecryptReturnsItsInputOnAWrongKey()
    {
        var cipher = "secret text".ToEncrypt("key-one");

        Assert.NotEqual("secret text", cipher);
        Assert.Equal("secret text", cipher.ToDecrypt("key-one"));
        Assert.Equal(cipher, cipher.ToDecrypt("key-two"));
    }

    [Fact]
    public void ToHash_IsUpperHexSha256OfTextAndSalt_AndEmptyForEmptyText()
    {
        Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", "abc".ToHash());
        Assert.Equal("ab".ToHash("c"), "abc".ToHash());
        Assert.Equal(string.Empty, "".ToHash());
    }

    class Source { public string Name { get; set; } public int Count { get; set; } public string Extra { get; set; } }
    class Target { public string Name { get; set; } public int Count { get; set; } public long Other { get; set; } }

    [Fact]
    public void ToMap_CopiesPropertiesOfTheSameName()
    {
        var target = new Source { Name = "n", Count = 3, Extra = "x" }.ToMap<Target>();

        Assert.Equal(("n", 3, 0L), (target.Name, target.Count, target.Other));
    }

    [Fact]
    public void ToGuid_ParsesGuidText_AndGivesEmptyForAnythingElse()
    {
        Assert.Equal(new Guid("E5FC97B1-5249-424C-86E6-F3829784083C"), "e5fc97b1-5249-424c-86e6-f3829784083c".ToGuid());
        Assert.Equal(Guid.Empty, "not a guid".ToGuid());
        Assert.Equal(Guid.Empty, ((object)null).ToGuid());
    }

    [Fact]
    public void ToEncryptFile_RoundTripsThroughToDecryptFile_AndATamperedSignatureIsRefused()
    {
        var encrypted = "licence body".ToEncryptFile("pass1234", "signkey");

        var (ok, message, plain) = encrypted.ToDecryptFile();
        Assert.True(ok, message);
        Assert.Equal("licence body", Encoding.UTF8.GetString(plain));

        encrypted[^1] ^= 0x20;
        Assert.False(encrypted.ToDecryptFile().returnResult);

        var binary = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x00, 0xFF, 0xC3 };
        Assert.Equal(binary, binary.ToEncryptFile("pass1234", "signkey").returnValue.ToDecryptFile().returnValue);
    }

    [Fact]
    public void ToNaturalSort_OrdersNumbersByValue()
    {
        var sorted = new List<string> { "item10", "item2", "item1", "alpha", "item" }.ToNaturalSort();

        Assert.Equal(new[] { "alpha", "item", "item1", "item2", "item10" }, sorted);
    }
}

/// <summary>
/// These tests write and remove basesettings.json beside the program, so they share one class and
/// put the file back as it was.
/// </summary>
public class BaseSettingsTests : IDisposable
{
    static readonly string SettingsPath = Path.Combine(PathConstants.AppPath, FileConstants.BaseSettingsFileName);
    readonly byte[] original = File.Exists(SettingsPath) ? File.ReadAllBytes(SettingsPath) : null;

    public void Dispose()
    {
        if (original != null)
            File.WriteAllBytes(SettingsPath, original);
    }

    [Fact]
    public void GetBaseSettings_ReadsTheFile_FallsBackToSiteName_AndIsEmptyWhenTheFileIsMissing()
    {
        try
        {
            File.WriteAllText(SettingsPath, "{\"SiteName\":\"Site\",\"Company\":\"Acme\"}");
            var settings = Singleton<Shared>.Instance.GetBaseSettings();
            Assert.Equal(("Site", "Site", "Acme"), (settings.AppName, settings.SiteName, settings.Company));

            File.Delete(SettingsPath);
            settings = Singleton<Shared>.Instance.GetBaseSettings();
            Assert.Null(settings.Company);
        }
        finally
        {
            File.Delete(SettingsPath);
        }
    }

    [Fact]
    public void ToEncrypt_WithTheEmptyKey_UsesTheKeySetting_NotTheCompanyOfBaseSettings()
    {
        try
        {
            File.WriteAllText(SettingsPath, "{\"Company\":\"Acme\"}");
            var cipher = "secret text".ToEncrypt();

            Assert.Equal(cipher, cipher.ToDecrypt("Acme"));
            Assert.Equal("secret text", cipher.ToDecrypt(ProductConstants.EncryptionKey));
            Assert.Equal("secret text", cipher.ToDecrypt(""));
        }
        finally
        {
            File.Delete(SettingsPath);
        }
    }
}
