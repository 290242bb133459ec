<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a CAP 1.1 alert (hub item field ZENTAVAN_EnclosureXML). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:cap="urn:oasis:names:tc:emergency:cap:1.1" exclude-result-prefixes="cap">
  <xsl:output method="html" omit-xml-declaration="yes" />
  <xsl:template match="/cap:alert">
    <div class="zentavan-alert">
      <p>CAP 1.1 alert from <xsl:value-of select="cap:sender" />, sent <xsl:value-of select="cap:sent" /></p>
      <xsl:for-each select="cap:info">
        <h3><xsl:value-of select="cap:headline" /></h3>
        <table>
          <tr><th>Event</th><td><xsl:value-of select="cap:event" /></td></tr>
          <tr><th>Urgency</th><td><xsl:value-of select="cap:urgency" /></td></tr>
          <tr><th>Severity</th><td><xsl:value-of select="cap:severity" /></td></tr>
          <tr><th>Certainty</th><td><xsl:value-of select="cap:certainty" /></td></tr>
          <tr><th>Area</th><td><xsl:value-of select="cap:area/cap:areaDesc" /></td></tr>
        </table>
        <p><xsl:value-of select="cap:description" /></p>
        <p><xsl:value-of select="cap:instruction" /></p>
      </xsl:for-each>
    </div>
  </xsl:template>
</xsl:stylesheet>
