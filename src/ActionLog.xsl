<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:template match="/Log">
<html>
<body>
<table border="1">
<tr><th>日期</th><th>时间</th><th>池</th><th>CPU</th><th>内容</th></tr>
<xsl:for-each select="Message">
<tr>
<td><xsl:value-of select="@Date"/></td>
<td><xsl:value-of select="@Time"/></td>
<td><xsl:value-of select="AppPoolName/PoolName/@FriendlyName"/></td>
<td><xsl:value-of select="CpuUsage/Usage/@FriendlyName"/></td>
<td style="{Text/@Style}"><xsl:value-of select="Text"/></td>
</tr>
</xsl:for-each>
</table>
</body>
</html>
</xsl:template>
</xsl:stylesheet>
