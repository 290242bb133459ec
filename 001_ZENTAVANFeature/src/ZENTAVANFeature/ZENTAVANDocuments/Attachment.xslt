<?xml version="1.0" encoding="utf-8"?>
<!-- Shows each element of a hub item's raw data (field ZENTAVAN_RawDataXML) with its value. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" />
  <xsl:template match="/">
    <table class="zentavan-attachment">
      <xsl:for-each select="//*[not(*)]">
        <tr><th><xsl:value-of select="local-name()" /></th><td><xsl:value-of select="." /></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
