<%@ Control Language="C#" Inherits="ZENTAVANFeature.WebParts.ViewAttachmentWebPart.ViewAttachmentWebPartUserControl" %>
