<%@ Control Language="C#" Inherits="ZENTAVANFeature.WebParts.ViewAlertWebPart.ViewAlertWebPartUserControl" %>
