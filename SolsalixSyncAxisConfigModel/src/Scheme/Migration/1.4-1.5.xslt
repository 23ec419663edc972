<?xml version="1.0" encoding="utf-8"?>
<!-- Migrates a configuration from version 1.4 to 1.5: copies the document and sets the version. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:cfg="syncAXIS">
  <xsl:template match="@* | node()">
    <xsl:copy>
      <xsl:apply-templates select="@* | node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="/cfg:Configuration/@Version">
    <xsl:attribute name="Version">1.5</xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
