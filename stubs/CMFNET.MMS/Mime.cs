// Stand-in for the CMFNET MMS builder (an in-house library no registry serves), compiled into the program:
// a MIME multipart/related message with only the members the MM7 sender calls. Compile gives the message
// as text: its headers, LinesAfterHeaders line breaks, then each part after a boundary line.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using CMFNET.MMS.Enums;

namespace CMFNET.MMS.Enums
{
    public enum ETransferEncodingTypes
    {
        Binary
    }
}

namespace CMFNET.MMS.Mime
{
    /// <summary>A body part: its headers, a blank line and its content.</summary>
    public interface IPart
    {
        string Compile();
    }

    /// <summary>Content given as bytes, named by its Content-ID; a binary part keeps its bytes as they are (UTF-8 text here).</summary>
    public class ContentPart : IPart
    {
        private readonly string contentType;
        private readonly string contentId;
        private readonly byte[] content;

        public ContentPart(string contentType, string contentId, ETransferEncodingTypes transferEncoding, byte[] content)
        {
            this.contentType = contentType;
            this.contentId = contentId;
            this.content = content;
        }

        public string Compile()
        {
            return "Content-Type: " + contentType + "\r\nContent-Transfer-Encoding: binary\r\nContent-ID: <" + contentId + ">\r\n\r\n" + Encoding.UTF8.GetString(content);
        }
    }

    public class Multipart
    {
        private readonly string boundary;
        public readonly NameValueCollection Headers = new NameValueCollection();
        public readonly List<IPart> Parts = new List<IPart>();
        public int LinesAfterHeaders = 2;

        public Multipart(string name)
        {
            boundary = name + "-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// withContentType: the headers start with the multipart's Content-Type (its boundary, the first part as
        /// the root); withContentLength: they end with the length of the parts in UTF-8 bytes.
        /// </summary>
        public string Compile(bool withContentType, bool withContentLength)
        {
            string body = string.Concat(Parts.Select(p => "--" + boundary + "\r\n" + p.Compile() + "\r\n")) + "--" + boundary + "--\r\n";
            List<string> headers = new List<string>();
            if (withContentType) headers.Add("Content-Type: multipart/related; type=\"text/xml\"; boundary=\"" + boundary + "\"");
            headers.AddRange(Headers.AllKeys.Select(k => k + ": " + Headers[k]));
            if (withContentLength) headers.Add("Content-Length: " + Encoding.UTF8.GetByteCount(body));
            return string.Join("\r\n", headers) + string.Concat(Enumerable.Repeat("\r\n", LinesAfterHeaders)) + body;
        }
    }
}

namespace CMFNET.MMS.Smil.Mime
{
    /// <summary>A text part given directly as a string.</summary>
    public class DirectPart : CMFNET.MMS.Mime.IPart
    {
        private readonly string text;

        public DirectPart(string text)
        {
            this.text = text;
        }

        public string Compile()
        {
            return "Content-Type: text/plain; charset=utf-8\r\nContent-Transfer-Encoding: 8bit\r\n\r\n" + text;
        }
    }
}

// Namespaces the sender imports without using a type of theirs.
namespace CMFNET.MMS.WAP { }
namespace CMFNET.MMS.MM7 { }
namespace CMFNET.MMS.Mime.MediaTypes.Application { }
namespace CMFNET.MMS.Mime.MediaTypes.Image { }
