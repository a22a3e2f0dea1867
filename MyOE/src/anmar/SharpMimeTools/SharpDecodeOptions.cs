using System;

namespace anmar.SharpMimeTools
{
    /// <summary>
    /// Determines how the deconding will be handled. 
    /// more than one options must be combined: SharpDecodeOptions.AllowAttachments | SharpDecodeOptions.DecodeTnef;
    /// </summary>
    [Flags]
    public enum SharpDecodeOptions
    {
        /// <summary>
        /// No options defined
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that Attachments are allowed
        /// </summary>
        AllowAttachments = 1,
        /// <summary>
        /// Indicates the SharpMimeDecoder should convert plain text mails to HTML
        /// </summary>
        AllowHtml = 2,
        /// <summary>
        /// Indicates the SharpMimeDecoder is allowed to lookup cid = anchors
        /// </summary>
        NamedAnchors = 4,
        /// <summary>
        /// Indicates the SharpMimeDecoder should parse outlook tnef attachments
        /// </summary>
        DecodeTnef = 8,
        /// <summary>
        /// Indicates the SharpMimeDecoder should parse uuencoded text parts
        /// </summary>
        UuDecode = 16,
        /// <summary>
        /// Indicates the SharpMimeDecoder should decode a folder 
        /// </summary>
        CreateFolder = 32,
        /// <summary>
        /// Allows attachments and HTML
        /// </summary>
        Default = AllowAttachments | AllowHtml,
    }

    /// <summary>
    /// Bit flags, so several media types combine in one value, e.g. text | image = 0x3.
    /// </summary>
    [Flags]
    public enum MimeTopLevelMediaType
    {
        text = 0x1,
        image = 0x2,
        audio = 0x4,
        video = 0x8,
        application = 0x10,
        multipart = 0x20,
        /// <summary>
        /// Each member is a distinct power of two; a new member needs 0x80 to stay combinable.
        /// </summary>
        message = 0x40
    }
}
