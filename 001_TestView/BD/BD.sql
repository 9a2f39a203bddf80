/* Tabela dos testes descarregados pelo TestViewConnector (FrmPrincipal.DecodificaPacote). */
CREATE TABLE RELATORIO (
    "RelatorioID"              INTEGER NOT NULL PRIMARY KEY,
    "RelatorioNumSerie1"       VARCHAR(10),
    "RelatorioNumSerie2"       VARCHAR(10),
    "RelatorioGeradoRelatorio" INTEGER,
    "RelatorioData"            VARCHAR(19),
    "RelatorioDadosTeste"      VARCHAR(400),
    "RelatorioDadosRelatorio"  VARCHAR(1000)
);
