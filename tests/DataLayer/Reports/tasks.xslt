<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="STATE"/>
  <xsl:template match="/REPORT"><R STATE="{$STATE}"><xsl:for-each select="*"><I><xsl:value-of select="@NAME"/></I></xsl:for-each></R></xsl:template>
</xsl:stylesheet>
