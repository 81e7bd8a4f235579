using System;
using System.Collections.Generic;
using System.IO;
using QLicense;
using VALVINOR.Engine;
using VALVINOR.Master;
using Xunit;

namespace Engine.Tests;

public class LicenceTests
{
    private static readonly string LocalAppData;

    // Runs before any test of the class: LocalApplicationData is redirected (XDG_DATA_HOME) before
    // the engine first reads it, so the tests never touch the user's real licence or credentials.
    static LicenceTests()
    {
        LocalAppData = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(LocalAppData);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalAppData);
    }

    [Fact]
    public void LicenceFileThatCannotBeValidatedIsRefusedAndNotInstalled()
    {
        var licenceFile = Path.Combine(LocalAppData, "candidate.lic");
        File.WriteAllText(licenceFile, Convert.ToBase64String(new byte[] { 1, 2, 3, 4 }));
        var added = false;
        EventHandler onAdded = (_, _) => added = true;
        Validate.LicenseAdded += onAdded;

        try
        {
            var info = Validate.ValidateLicenseByPath(licenceFile);

            Assert.Equal(LicenseStatus.INVALID, info.Status);
            Assert.False(string.IsNullOrEmpty(info.ValidationMsg));
            Assert.False(added);
            Assert.False(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "license.lic")));
            Assert.False(MachineInfo.GetLocalLicense());
        }
        finally
        {
            Validate.LicenseAdded -= onAdded;
        }
    }

    [Fact]
    public void StoredMasterPasswordIsEncryptedAndReadBack()
    {
        MasterCredentialManager.StoreCredentials(new MasterCredentials { ServerAddress = "http://127.0.0.1:5000", UserName = "robot", RawPassword = "s3cret-pass" });

        var json = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "mastercredentials.json"));
        Assert.DoesNotContain("s3cret-pass", json);

        Assert.True(MasterCredentialManager.TryLoadCredentials(out var loaded));
        Assert.Equal("robot", loaded.UserName);
        Assert.Equal("s3cret-pass", loaded.RawPassword);
    }

    [Fact]
    public void RemovingTheLastSavedCredentialLeavesNoneToLoad()
    {
        var saved = new List<SavedMasterCredentials>
        {
            new() { NameOfCredentials = "office", Credentials = new MasterCredentials { ServerAddress = "http://127.0.0.1:5000", UserName = "robot", RawPassword = "s3cret-pass" } }
        };
        MasterCredentialManager.Save(saved);
        Assert.Single(MasterCredentialManager.Load());

        // RemoveCredentials in the Master connection panel: the now empty list is saved.
        saved.Clear();
        MasterCredentialManager.Save(saved);

        Assert.Empty(MasterCredentialManager.Load());
    }
}
