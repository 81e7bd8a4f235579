/*
 * Defines workflow activities that talk to the IDP part of the Master connection. One activity
 * fetches stored passport data as JSON by Id, and the other two upload an image and get back
 * either recognized JSON or a new Id. The upload activities share the base class's
 * GetFormFileToSend, which opens a stream from one of three sources chosen by the option id,
 * stores it in PictureStream and wraps it as a form file. Callers must call it first, then send
 * the form and dispose PictureStream after the blocking call returns. Each service call waits on
 * Task.Result, so execution blocks until the service answers.
 */
using VALVINOR.Core;
using System.ComponentModel.DataAnnotations;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using Images.Core;
using Microsoft.AspNetCore.Http;
using Activities.Master.IDP.Properties;
using VALVINOR.Master.IDP;

namespace Activities.Master.IDP;

/// <summary>
/// Gets a passport data from IDP process by its unique Id.
/// </summary>
[LocalizableScreenName(nameof(Resources.GetFromIDPProcess_ScreenName), typeof(Resources))]
[LocalizableDescription(nameof(Resources.GetFromIDPProcess_Description), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.GetFromIDPProcess_Representation), 
    typeof(Resources))]
[PathIndex(20, 40, 20)]
public sealed class GetFromIdpProcess : IDPActivityBase
{
    /// <summary>
    /// Passport data Id.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.GetFromIDPProcess_Id_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetFromIDPProcess_Id_Description), typeof(Resources))]
    [IsRequired(true)]
    public string Id { get; set; }

    /// <summary>
    /// Result Json.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.GetFromIDPProcess_JsonResult_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetFromIDPProcess_JsonResult_Description), typeof(Resources))]
    [IsOut(true, false)]
    public string JsonResult { get; set; }

    /// <inheritdoc />
    public override void Execute(int? optionID)
    {
        // An Id that is null throws ArgumentNullException and an empty Id throws
        // ArgumentException, before the connection is looked up.
        ArgumentException.ThrowIfNullOrEmpty(Id);
            
        // Result blocks until the call finishes, and a failed call surfaces as an
        // AggregateException. The cast throws InvalidCastException if the global connection does
        // not implement IMasterIDP.
        JsonResult = ((IMasterIDP)MasterConnection).GetFromIDPProcessAsync(Id, CancellationToken).Result;
    }
}

/// <summary>
/// Base activity for Master.IDP interaction.
/// </summary>
[LocalizablePath(nameof(Resources.IDPActivityBase_Path), typeof(Resources))]
[Image(typeof(IDPActivityBase), "BR.BaseActivities.Icons.default.svg")]
[PlatformCompatibility(PlatformCompatibilityTypes.Windows)]
public abstract class IDPActivityBase : Activity
{
    /// <summary>
    /// Read on every access rather than cached, so a connection made after construction is picked
    /// up. It throws NotConnectedToMasterException while the global connection is null.
    /// </summary>
    protected IMasterConnection MasterConnection => VALVINOR.Master.MasterConnection.GlobalConnection 
                                                        ?? throw new VALVINOR.Master.Exceptions.NotConnectedToMasterException();
    
    /// <summary>
    /// Set only by GetFormFileToSend and left open there, because the returned FormFile reads from
    /// it later. The caller disposes it once the upload is done.
    /// </summary>
    protected Stream? PictureStream { get; private set; }

    /// <summary>
    /// Option 0 reads Picture, 1 reads picturePath and 2 reads pictureBytes. Only the argument for
    /// the chosen option is checked, and any other value, null included, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    protected IFormFile GetFormFileToSend(int? optionId, Picture? picture, string? picturePath, IEnumerable<byte>? pictureBytes)
    {
        // This name is sent for options 0 and 2, while option 1 replaces it with the real file
        // name.
        var filename = "tmpPicture.png";
            
        switch (optionId)
        {
            case 0:
                PictureStream = new MemoryStream();
                
                ArgumentNullException.ThrowIfNull(picture);
                
                // Writes the picture's encoded data into the new memory stream, which becomes the
                // upload body.
                picture.Save(PictureStream);
                break;
            case 1:
                ArgumentException.ThrowIfNullOrEmpty(picturePath);
                    
                // Opened read-only. A missing or locked file throws here, and the handle stays
                // open until the caller disposes PictureStream.
                PictureStream = System.IO.File.OpenRead(picturePath);

                // Keeps only the name and extension, so "C:\scans\a.pdf" is sent as "a.pdf".
                filename = System.IO.Path.GetFileName(picturePath);
                break;
            case 2:
                ArgumentNullException.ThrowIfNull(pictureBytes);
                    
                // ToArray copies the sequence first, so a 3-byte sequence gives a stream of Length
                // 3.
                PictureStream = new MemoryStream(pictureBytes.ToArray());
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(optionId));
        }

        // The form file covers the whole stream from offset 0 under the form field "file". Headers
        // is created first in the initializer so that the ContentType and ContentDisposition
        // setters have a dictionary to write into.
        return new FormFile(PictureStream, 0, PictureStream.Length, "file", filename)
        {
            Headers = new HeaderDictionary(),
            ContentType = "image",
            ContentDisposition = "disposition"
        };
    }
}

/// <summary>
/// Recognize documents and return its data in the form of a Json string.
/// </summary>
[LocalizableScreenName(nameof(Resources.RecognizeByTemplate_ScreenName), typeof(Resources))]
[LocalizableDescription(nameof(Resources.RecognizeByTemplate_Description), typeof(Resources))]
[LocalizableOptionList(
    typeof(Resources),
    nameof(Resources.RecognizeByTemplate_Option0),
    nameof(Resources.RecognizeByTemplate_Option1),
    nameof(Resources.RecognizeByTemplate_Option2)
)]
[LocalizableOptionsDescriptions(
    typeof(Resources),
    nameof(Resources.RecognizeByTemplate_Option0_Description),
    nameof(Resources.RecognizeByTemplate_Option1_Description),
    nameof(Resources.RecognizeByTemplate_Option2_Description)
)]
[DefaultOption(0)]
[PathIndex(20, 40, 30)]
public sealed class RecognizeByTemplate : IDPActivityBase
{
    /// <summary>
    /// Template name.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeByTemplate_TemplateName_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeByTemplate_TemplateName_Description), typeof(Resources))]
    [IsRequired(true)]
    public string TemplateName { get; set; }
    
    /// <summary>
    /// Picture to recognize. Check BR.Core docs to see how this object is created.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeByTemplate_Picture_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeByTemplate_Picture_Description), typeof(Resources))]
    [Options(0)]
    [IsRequired(true)]
    public Picture? Picture { get; set; }
    
    /// <summary>
    /// Path to file (JPG and/or PNG and/or PDF).
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeByTemplate_PicturePath_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeByTemplate_PicturePath_Description), typeof(Resources))]
    [Options(1)]
    [IsRequired(true)]
    [IsFilePathChooser(FileType.Other)]
    public string? PicturePath { get; set; }
    
    /// <summary>
    /// Picture bytes.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeByTemplate_PictureBytes_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeByTemplate_PictureBytes_Description), typeof(Resources))]
    [Options(2)]
    [IsRequired(true)]
    public IEnumerable<byte>? PictureBytes { get; set; }
    
    /// <summary>
    /// Result Json.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeByTemplate_JsonResult_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeByTemplate_JsonResult_Description), typeof(Resources))]
    [IsOut(true, false)]
    public string JsonResult { get; set; }

    /// <inheritdoc />
    public override void Execute(int? optionID)
    {
        // Checked before the picture source is opened, so a missing template name leaves no stream
        // to dispose.
        ArgumentException.ThrowIfNullOrEmpty(TemplateName);
            
        // Also sets PictureStream as a side effect, and the using below depends on that.
        var form = GetFormFileToSend(optionID, Picture, PicturePath, PictureBytes);

        // Disposes the stream whether the blocking call returns or throws. It must follow
        // GetFormFileToSend, otherwise it would dispose an earlier stream or null.
        using (PictureStream)
            JsonResult = ((IMasterIDP)MasterConnection).RecognizeByTemplateAsync(TemplateName, form, CancellationToken).Result;
    }

    /// <inheritdoc />
    public override string? GetRepresentation(int? optionID)
    {
        // Returns the designer text for each option. A null or unknown option throws, matching the
        // options GetFormFileToSend accepts.
        return optionID switch
        {
            0 => Resources.RecognizeByTemplate_Option0_Representation,
            1 => Resources.RecognizeByTemplate_Option1_Representation,
            2 => Resources.RecognizeByTemplate_Option2_Representation,
            _ => throw new ArgumentOutOfRangeException(nameof(optionID))
        };
    }
}

/// <summary>
/// Create new object in IDP.
/// </summary>
[LocalizableScreenName(nameof(Resources.SendToIDPProcess_ScreenName), typeof(Resources))]
[LocalizableDescription(nameof(Resources.SendToIDPProcess_Description), typeof(Resources))]
[LocalizableOptionList(
    typeof(Resources),
    nameof(Resources.SendToIDPProcess_Option0),
    nameof(Resources.SendToIDPProcess_Option1),
    nameof(Resources.SendToIDPProcess_Option2)
)]
[LocalizableOptionsDescriptions(
    typeof(Resources),
    nameof(Resources.SendToIDPProcess_Option0_Description),
    nameof(Resources.SendToIDPProcess_Option1_Description),
    nameof(Resources.SendToIDPProcess_Option2_Description)
)]
[DefaultOption(0)]
[PathIndex(20, 40, 10)]
public sealed class SendToIDPProcess : IDPActivityBase
{
    /// <summary>
    /// IDP process name.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SendToIDPProcess_ProcessName_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToIDPProcess_ProcessName_Description), typeof(Resources))]
    [IsRequired(true)]
    public string ProcessName { get; set; }
    
    /// <summary>
    /// Picture to send. Check BR.Core docs to see how this object is created.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SendToIDPProcess_Picture_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToIDPProcess_Picture_Description), typeof(Resources))]
    [Options(0)]
    [IsRequired(true)]
    public Picture? Picture { get; set; }
    
    /// <summary>
    /// Path to file (JPG and/or PNG and/or PDF).
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SendToIDPProcess_PicturePath_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToIDPProcess_PicturePath_Description), typeof(Resources))]
    [Options(1)]
    [IsRequired(true)]
    [IsFilePathChooser(FileType.Other)]
    public string? PicturePath { get; set; }
    
    /// <summary>
    /// Picture bytes.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SendToIDPProcess_PictureBytes_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToIDPProcess_PictureBytes_Description), typeof(Resources))]
    [Options(2)]
    [IsRequired(true)]
    public IEnumerable<byte>? PictureBytes { get; set; }
    
    /// <summary>
    /// Unique Id.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SendToIDPProcess_Id_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToIDPProcess_Id_Description), typeof(Resources))]
    [IsOut(true, false)]
    public string Id { get; set; }

    /// <inheritdoc />
    public override void Execute(int? optionID)
    {
        // Validated first, so an empty process name fails before any file is opened.
        ArgumentException.ThrowIfNullOrEmpty(ProcessName);
            
        // Builds the upload from whichever source the option selects and stores its stream in
        // PictureStream.
        var form = GetFormFileToSend(optionID, Picture, PicturePath, PictureBytes);

        // Releases the memory stream or file handle once the upload has finished or failed.
        using (PictureStream)
        {
            // The service's reply, the Id of the created object, becomes the activity's output.
            Id = ((IMasterIDP)MasterConnection).SendToIDPProcessAsync(ProcessName, form, CancellationToken).Result;
        }
    }

    /// <summary>
    /// Follows the same 0–2 option mapping as Execute, and any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override string? GetRepresentation(int? optionID)
    {
        // Each option gets its own localized representation string from Resources.
        return optionID switch
        {
            0 => Resources.SendToIDPProcess_Option0_Representation,
            1 => Resources.SendToIDPProcess_Option1_Representation,
            2 => Resources.SendToIDPProcess_Option2_Representation,
            _ => throw new ArgumentOutOfRangeException(nameof(optionID))
        };
    }
}
