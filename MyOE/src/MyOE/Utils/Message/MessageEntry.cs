/*
 * Declares contracts for MIME message parts and attachments, plus enums for content format and
 * importance. IMimeEntry extends ICommon, so every entry again exposes its own MimeEntries and
 * Attachments, and a part tree can be walked recursively.
 */
using System.Collections.Generic;
using System.Text;
using anmar.SharpMimeTools;
using HtmlCleaner;
using MIL.Html;
using MyOE.Utils;
using MyOE.Data.Quoter;

namespace MyOE.Utils.Message
{
    public interface ICommon
    {
        bool IsMime();
        string ContentType { get; set; }
        System.Text.Encoding Charset { get; }
        List<MimeEntry> MimeEntries { get; }
        string MimeBoundary { get; }
        string ContentTransferEncoding { get; set; }
        string PGPSignature { get; }
        List<IAttachment> Attachments { get; }
    }

    public interface IMimeEntry : ICommon
    {
        string FullFilename { get; set; }
        string FileName { get; }
        string ContentDisposition { get; set; }
        string ContentID { get; set; }
        byte[] Attachment { get; set; }
        /// <summary>
        /// The flag chooses which form of the part's text is requested.
        /// </summary>
        string GetMessageText(bool html);
    }
    
    public interface IAttachment
    {
        /// <summary>
        /// Inline images are told apart through this test together with ContentID.
        /// </summary>
        bool IsInlineImage();
        string ContentID { get; }
        byte[] Attachment { get; }
        bool IsTemporary { get; }
        int AttachmentLength { get; }
        string FileName { get; }
        string LocalFileName { get; }
    }

    public enum ItemContentFormat
    {
        TextOnly,
        HtmlOnly,
        Both
    }

    public enum MessageImportance
    {
        Low,
        Normal,
        High
    }
}
