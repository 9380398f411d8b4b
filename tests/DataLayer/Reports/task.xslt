<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/"><R><xsl:for-each select="//TASK"><I><xsl:value-of select="@NAME"/></I></xsl:for-each></R></xsl:template>
</xsl:stylesheet>
