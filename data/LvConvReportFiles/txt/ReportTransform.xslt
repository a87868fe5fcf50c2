<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the conversion report XML (lvconverterreport/body/message, see ConversionMessage.WriteXml) into plain text:
     one line "severity: text" per message, nested messages indented by two spaces per level. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>

  <xsl:template match="/lvconverterreport">
    <xsl:value-of select="title"/>
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:apply-templates select="body/message"/>
  </xsl:template>

  <xsl:template match="message">
    <xsl:variable name="indent">
      <xsl:for-each select="ancestor::message"><xsl:text>  </xsl:text></xsl:for-each>
    </xsl:variable>
    <xsl:value-of select="$indent"/>
    <xsl:choose>
      <xsl:when test="string(@severitytext)"><xsl:value-of select="@severitytext"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="@severity"/></xsl:otherwise>
    </xsl:choose>
    <xsl:text>: </xsl:text>
    <xsl:value-of select="text"/>
    <xsl:text>&#10;</xsl:text>
    <xsl:if test="description">
      <xsl:value-of select="$indent"/>
      <xsl:text>    </xsl:text>
      <xsl:value-of select="description"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:if>
    <xsl:apply-templates select="message"/>
  </xsl:template>
</xsl:stylesheet>
