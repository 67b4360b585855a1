using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// write dranerel data as html
	/// </summary>
	public class HtmlWriter {
		private SectionManagerClass manager;
		private GroupClass group;
		private IList<SectionClass> sections; // all sections in group
		private string title;
		
		// binary data encoded like (id):(length):v1v2..vn with sum
		private StringBuilder data;
		
		// body is the part that is used for constructing crc32
		private StringBuilder body;
		
		private HtmlWriter(SectionManagerClass manager, GroupClass group, string title) {
			this.manager = manager;
			this.group = group;
			this.title = title;
			this.sections = manager.GetSectionsByGroupId(group.Id);
		}
		
		/// <summary>
		/// write the hidden group data
		/// </summary>
		private void WriteGroupData() {
			int groupId = group.Id;
			// Adding the full id works because only the low byte is kept below: (id + high byte +
			// length) & 0xFF equals the reader's low byte + high byte + count.
			int sum = group.Id + (((group.Id >> 8) & 0xFF) + (group.Length & 0xFF));
			
			// group id
			data.Append(groupId.ToString("X4"));
			
			data.Append(':');
			
			// number of sections
			data.Append(group.Length.ToString("X2"));
			
			data.Append(':');
			
			// checksum
			sum &= 0xFF;
			data.Append(sum.ToString("X2"));
			
			data.Append("\r\n"); // the reader splits the lines at CR LF, also where NewLine is LF (Mono)
		}

		/// <summary>
		/// write the hidden section data
		/// </summary>
		private void WriteSectionData(SectionClass section) {
			BufferClass buffer = new BufferClass();
			
			section.WriteDataToBuffer(buffer.Writer);
			
			// The length comes from what the section actually wrote, not from GetDataSize.
			int sectionLength = buffer.Length;
			
			// reset the buffer for reading its data
			buffer.ResetPosition();
			
			int sum = section.Id + sectionLength;
			
			// section Id
			data.Append(section.Id.ToString("X2"));
			data.Append(':');
			
			// section length
			data.Append(sectionLength.ToString("X2"));
			data.Append(':');
			
			for (int i = 0; i < sectionLength; i++) {
				byte currentByte = buffer.Reader.ReadByte();
				data.Append(currentByte.ToString("X2"));
				sum += currentByte;
			}
			
			data.Append(':');

			// checksum
			sum &= 0xFF;
			data.Append(sum.ToString("X2"));
			
			data.Append("\r\n"); // the reader splits the lines at CR LF, also where NewLine is LF (Mono)
		}
		
		/// <summary>
		/// construct hidden data part
		/// </summary>
		private void BuildData() {
			WriteGroupData();
			// Sections are written in the order the manager returns them. The reader expects the
			// order of the group's section ids.
			foreach (SectionClass section in sections) {
				WriteSectionData(section);
			}
		}
		
		/// <summary>
		/// Write group info (with device name and group name).
		/// group info is Name of device + " " + group info
		/// e.g. "HDiS-H2 - Modul operation data"
		/// </summary>
		private void WriteGroupHtmlText() {
			// Header
			body.Append("<h1>");
			body.Append(Texts.DranerelConfigurationFileHeader.EncodeHtml());
			body.AppendLine("</h1>");

			// Title
			body.Append("<h2>");
			if (!string.IsNullOrEmpty(title)) {
				body.Append(title.EncodeHtml());
				body.Append(", ");
			}
			body.Append(group.Text.EncodeHtml());
			body.Append("<br/>");
			// The body includes the current date, so the CRC changes with every save, even for the
			// same data.
			body.Append(DateTime.Now.FormatDate().EncodeHtml());
			body.AppendLine("</h2>");
		}
		
		/// <summary>
		/// construct visible html for section
		/// </summary>
		/// <param name="section"></param>
		private void WriteSectionHtmlText(SectionClass section) {
			// groupname
			body.Append("<h3>");
			body.Append(section.Text.EncodeHtml());
			body.AppendLine("</h3>");
			//data
			body.AppendLine("<table border=\"0\">");
			for (int i = 0; i < section.GetElementCount(); i++) {
				ElementClass element = section.GetElement(i);
				// This label is skipped because its caption already forms the section heading
				// through section.Text.
				if (i == 0 && element is LabelElementClass && element.AdditionalInfo == 1) {
					// skip name of section, if present
				} else if (!element.Hidden && !element.HiddenInGroup) {
					body.Append("<tr><td>");
					body.Append(element.Caption.EncodeHtml());
					body.Append(" &nbsp;");
					body.Append("</td><td>");
					body.Append(element.GetPrintData().EncodeHtml());
					body.AppendLine("</td></tr>");
				}
			}
			body.AppendLine("</table>");
		}

		/// <summary>
		/// write comment, if present
		/// </summary>
		private void WriteComment() {
			if (!string.IsNullOrEmpty(group.Comment)) {
				body.Append("<h3>");
				body.Append(Texts.Comment);
				body.AppendLine("</h3>");
				// The reader looks for these two markers. Without them it sets an empty comment,
				// which is also the only case where nothing is written.
				body.AppendLine("<p><!-- Comment -->");
				body.AppendLine(group.Comment);
				body.AppendLine("<!-- /Comment --></p>");
			}
		}

		/// <summary>
		/// construct visible html
		/// </summary>
		private void BuildBody() {
			WriteGroupHtmlText();
			foreach (SectionClass section in sections) {
				WriteSectionHtmlText(section);
			}
			WriteComment();
		}

		/// <summary>
		/// Compute crc for the current body
		/// </summary>
		/// <returns>crc as string</returns>
		private string GetBodyCrc() {
			Crc32Class crc = new Crc32Class();
			for (int i = 0; i < body.Length; i++) {
				// Chars are cut to one byte exactly as BuildAndSave writes them, so this CRC
				// covers the same bytes the reader later checks.
				byte b = (byte) body[i];
				if (b != 0x0D && b != 0x0A) { // CR LF
					crc.UpdateByte(b);
				}
			}
			return crc.ToString();
		}

		/// <summary>
		/// assemble all info to a html file
		/// </summary>
		/// <returns></returns>
		private string AssembleFile() {
			StringBuilder stream = new StringBuilder(data.Length + body.Length + 2000); // enough length to avoid heavy memory operations

			// The data block sits inside an HTML comment, so browsers do not show it. Its markers
			// must match the reader's, including the CRLF after them.
			stream.Append(
				"<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">\r\n" +
				"<html>\r\n" +
				"<head>\r\n" +
				"<!--\r\n" +
				"Achtung: Diese Datei wurde automatisch erzeugt. Änderungen nicht von Hand durchführen!\r\n" +
				"Warning: This file has been generated automatically. Do not change it by hand!\r\n" +
				"Attention: Ce fichier a été creé automatiquement. Ne le changez pas manuellement!\r\n" +
				"-->\r\n" +
				"<!--\r\n" +
				"<HeConfigData>\r\n"
			);
			stream.Append(data.ToString());
			stream.Append(
				"</HeConfigData>\r\n" +
				"<crc32>\r\n"
			);
			stream.Append(GetBodyCrc());
			stream.Append(
				"\r\n" +
				"</crc32>\r\n" +
				"-->\r\n" +
				"\r\n" +
				"<title>"
			);
			stream.Append(title);
			stream.Append(
				"</title>\r\n" +
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">\r\n" +
				"<style type=\"text/css\">\r\n" +
				"body {font-family: Arial, Helvetica, sans-serif; }\r\n" +
				"</style>\r\n" +
				"\r\n" +
				"</head>\r\n" +
				"<body>\r\n"
			);
			// The body sits between the body tags, which is the span the reader feeds to its CRC.
			// The CRLF after the opening tag is ignored there.
			stream.Append(body.ToString());
			stream.Append(
				"</body>\r\n" +
				"</html>\r\n"
			);
			return stream.ToString();
		}

		/// <summary>
		/// construct the result and save it 
		/// </summary>
		/// <param name="filePath">file path to save</param>
		private ResultClass BuildAndSave(PathClass filePath) {
			data = new StringBuilder();
			body = new StringBuilder();
			BuildData();
			BuildBody();
			string fileStr = AssembleFile();
			int length = fileStr.Length;
			byte[] byteArray = new byte[length];
			for (int i = 0; i < length; i++) {
				// One byte per char, keeping only the low byte. This matches the iso-8859-1
				// charset declared in the head and the reader's byte-to-char mapping.
				byteArray[i] = (byte) fileStr[i];
			}
			MemoryStream stream = new MemoryStream(byteArray);
			return FileUtilities.WriteMemoryStream(filePath, stream);
		}
		
		/// <summary>
		/// save section data to html file
		/// </summary>
		/// <param name="filePath">file path to save</param>
		/// <param name="manager">section manager</param>
		/// <param name="group">group to save</param>
		/// <param name="title">title of html file</param>
		public static ResultClass SaveToFile(PathClass filePath, SectionManagerClass manager, GroupClass group, string title) {
			HtmlWriter writer = new HtmlWriter(manager, group, title);
			return writer.BuildAndSave(filePath);
		}
	}
}
