<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the conversion report XML (lvconverterreport/body/message, see ConversionMessage.WriteXml) into HTML:
     one list item per message with its severity and text; nested messages in nested lists. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/lvconverterreport">
    <html>
      <head>
        <title><xsl:value-of select="title"/></title>
      </head>
      <body>
        <h1><xsl:value-of select="title"/></h1>
        <ul>
          <xsl:apply-templates select="body/message"/>
        </ul>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="message">
    <li class="{@severity}">
      <b><xsl:call-template name="severity"/></b>
      <xsl:text>: </xsl:text>
      <xsl:value-of select="text"/>
      <xsl:if test="description">
        <br/><small><xsl:value-of select="description"/></small>
      </xsl:if>
      <xsl:if test="message">
        <ul>
          <xsl:apply-templates select="message"/>
        </ul>
      </xsl:if>
    </li>
  </xsl:template>

  <xsl:template name="severity">
    <xsl:choose>
      <xsl:when test="string(@severitytext)"><xsl:value-of select="@severitytext"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="@severity"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
