<?xml version="1.0" encoding="utf-8"?>
<!-- Migrates a configuration from version 1.7 to 1.8: copies the document and sets the version. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:cfg="syncAXIS">
  <xsl:template match="@* | node()">
    <xsl:copy>
      <xsl:apply-templates select="@* | node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="/cfg:Configuration/@Version">
    <xsl:attribute name="Version">1.8</xsl:attribute>
  </xsl:template>

  <!-- Renamed in the newest version; a file of any older version passes this step. -->
  <xsl:template match="cfg:GeometryConfig/cfg:MaxVectorBlendRadius">
    <xsl:element name="cfg:MaxBlendRadius" namespace="syncAXIS">
      <xsl:apply-templates select="@* | node()"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="cfg:GeometryConfig/cfg:VectorApproxLimit">
    <xsl:element name="cfg:ApproxBlendLimit" namespace="syncAXIS">
      <xsl:apply-templates select="@* | node()"/>
    </xsl:element>
  </xsl:template>
</xsl:stylesheet>
