<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the converted journal lines (FiBuDataSet/JournalEntries) into the Excel command script
     that fills the SAP posting voucher template (Content/SapVoucher.xls): the header values in
     B2:B8, then one row per posting from row 11. Amounts are written with the decimal separator
     of the program's culture (DecimalSeparator), which is the one the Excel script reads them with. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>
  <xsl:param name="SapVoucherTemplate"/>
  <xsl:param name="SapVoucherSaveAs"/>
  <xsl:param name="CompanyID" select="''"/>
  <xsl:param name="HeaderNoteText" select="''"/>
  <xsl:param name="AccountingDocumentTypeCode" select="''"/>
  <xsl:param name="BusinessTransactionTypeCode" select="''"/>
  <xsl:param name="SetOfBooks" select="''"/>
  <xsl:param name="AccountingClosingStepCode" select="''"/>
  <xsl:param name="DecimalSeparator" select="'.'"/>
  <xsl:variable name="first" select="/FiBuDataSet/JournalEntries[1]"/>
  <xsl:template match="/">
    <commands>
      <load file="{$SapVoucherTemplate}"/>
      <put row="2" column="2"><xsl:value-of select="$CompanyID"/></put>
      <put row="3" column="2"><xsl:value-of select="$AccountingDocumentTypeCode"/></put>
      <put row="4" column="2"><xsl:value-of select="$BusinessTransactionTypeCode"/></put>
      <put row="5" column="2"><xsl:value-of select="$SetOfBooks"/></put>
      <put row="6" column="2"><xsl:value-of select="$AccountingClosingStepCode"/></put>
      <put row="7" column="2"><xsl:value-of select="substring($first/posting_date, 1, 10)"/></put>
      <put row="8" column="2"><xsl:value-of select="$HeaderNoteText"/></put>
      <xsl:for-each select="/FiBuDataSet/JournalEntries">
        <xsl:sort select="auto_lfd_nr" data-type="number"/>
        <xsl:variable name="r" select="10 + position()"/>
        <put row="{$r}" column="1"><xsl:value-of select="account"/></put>
        <put row="{$r}" column="2"><xsl:value-of select="credit_debit"/></put>
        <put row="{$r}" column="3" type="decimal"><xsl:value-of select="translate(amount, '.', $DecimalSeparator)"/></put>
        <put row="{$r}" column="4"><xsl:value-of select="currency"/></put>
        <put row="{$r}" column="5"><xsl:value-of select="cost_centre"/></put>
        <put row="{$r}" column="6"><xsl:value-of select="short_text"/></put>
      </xsl:for-each>
      <save file="{$SapVoucherSaveAs}"/>
    </commands>
  </xsl:template>
</xsl:stylesheet>
