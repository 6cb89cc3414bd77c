-- Test data for runs and tests (T-SQL): the tables and report views that IrisAnnual and IreneAnnual read, in their
-- plainest form with a few rows. Batches are separated by lines GO; run each batch as one command (SqlClient), or
-- load the whole file with `stubs/SqlServer/start.sh --load tests/Data/database.sql`. Running it again drops and
-- recreates everything it makes (SACAMPAIGN_IRENE is the program's own table: not made here).
-- Rows dated GETDATE() are "today" whenever the file is loaded; the others have fixed dates.

DROP VIEW IF EXISTS QueryVentasDiarias;
DROP VIEW IF EXISTS QueryVentasSemanales;
DROP VIEW IF EXISTS QueryVentasMensuales;
DROP VIEW IF EXISTS QueryVentasAnuales;
DROP VIEW IF EXISTS QueryFacturacionPorItem;
DROP VIEW IF EXISTS QueryFacturacionPorTipo;
DROP VIEW IF EXISTS QueryExistenciaMenorAMinimo;
DROP TABLE IF EXISTS SACLIE;
DROP TABLE IF EXISTS SAESTA;
DROP TABLE IF EXISTS SAVEND;
DROP TABLE IF EXISTS SAPROD;
DROP TABLE IF EXISTS SATAXPRD;
DROP TABLE IF EXISTS SATAXSRV;
DROP TABLE IF EXISTS SACORRELSIS;
DROP TABLE IF EXISTS SAFACT;
DROP TABLE IF EXISTS SAITEMFAC;
DROP TABLE IF EXISTS SASEPRFAC;
DROP TABLE IF EXISTS SAACXC;
DROP TABLE IF EXISTS SAPRINTED_AELO;
GO

-- Customers (IreneAnnual's campaigns: CodClie, Descrip, Saldo, Activo, Email; SalesQueries: TipoCli, Clase)
CREATE TABLE SACLIE (
    CodClie VARCHAR(15) NOT NULL PRIMARY KEY,
    Descrip VARCHAR(60) NOT NULL,
    Saldo DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Activo INT NOT NULL DEFAULT 1,
    Email VARCHAR(60) NULL,
    TipoCli INT NOT NULL DEFAULT 0,
    Clase VARCHAR(10) NULL,
    Direc1 VARCHAR(60) NULL
);
INSERT INTO SACLIE (CodClie, Descrip, Saldo, Activo, Email, TipoCli, Clase, Direc1) VALUES ('C001', 'José Pérez', 1250.5000, 1, 'jose@example.com', 0, 'A', 'Av. Bolívar 12');
INSERT INTO SACLIE (CodClie, Descrip, Saldo, Activo, Email, TipoCli, Clase, Direc1) VALUES ('C002', 'Comercial Andina, C.A.', 0.0000, 1, 'compras@andina.example.com', 1, NULL, 'Calle 5
Edificio Sol, piso 2');
INSERT INTO SACLIE (CodClie, Descrip, Saldo, Activo, Email, TipoCli, Clase, Direc1) VALUES ('C003', 'María Gómez', 310.2500, 1, 'maria@example.com', 0, 'B', NULL);
INSERT INTO SACLIE (CodClie, Descrip, Saldo, Activo, Email, TipoCli, Clase, Direc1) VALUES ('C004', 'Cliente sin correo', 99.9900, 1, '', 0, NULL, NULL);
INSERT INTO SACLIE (CodClie, Descrip, Saldo, Activo, Email, TipoCli, Clase, Direc1) VALUES ('C005', 'Cliente inactivo', 500.0000, 0, 'inactivo@example.com', 0, NULL, NULL);

-- Stations (IrisAnnual's settings window: SELECT s.CodEsta as Code FROM SAESTA s)
CREATE TABLE SAESTA (
    CodEsta VARCHAR(10) NOT NULL PRIMARY KEY,
    Descrip VARCHAR(40) NOT NULL
);
INSERT INTO SAESTA (CodEsta, Descrip) VALUES ('CAJA01', 'Caja principal');
INSERT INTO SAESTA (CodEsta, Descrip) VALUES ('CAJA02', 'Caja secundaria');

-- Sellers
CREATE TABLE SAVEND (
    CodVend VARCHAR(10) NOT NULL PRIMARY KEY,
    Descrip VARCHAR(40) NOT NULL,
    Activo INT NOT NULL DEFAULT 1
);
INSERT INTO SAVEND (CodVend, Descrip, Activo) VALUES ('V01', 'Ana Rojas', 1);
INSERT INTO SAVEND (CodVend, Descrip, Activo) VALUES ('V02', 'Luis Díaz', 0);

-- Products (ItemDetailQuery: unidad, UndEmpaq; the stock report: Existen, Minimo)
CREATE TABLE SAPROD (
    CodProd VARCHAR(15) NOT NULL PRIMARY KEY,
    Descrip VARCHAR(60) NOT NULL,
    Unidad VARCHAR(10) NULL,
    UndEmpaq VARCHAR(10) NULL,
    CostPro DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Existen DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Minimo DECIMAL(28, 4) NOT NULL DEFAULT 0
);
INSERT INTO SAPROD (CodProd, Descrip, Unidad, UndEmpaq, CostPro, Existen, Minimo) VALUES ('P001', 'Harina de maíz 1 kg', 'UND', 'BULTO', 0.8000, 3.0000, 10.0000);
INSERT INTO SAPROD (CodProd, Descrip, Unidad, UndEmpaq, CostPro, Existen, Minimo) VALUES ('P002', 'Café molido 500 g', 'UND', 'CAJA', 2.5000, 40.0000, 12.0000);
INSERT INTO SAPROD (CodProd, Descrip, Unidad, UndEmpaq, CostPro, Existen, Minimo) VALUES ('P003', 'Aceite 1 l', 'UND', 'CAJA', 1.9000, 0.0000, 6.0000);

CREATE TABLE SATAXPRD (
    CodProd VARCHAR(15) NOT NULL,
    CodTaxs VARCHAR(5) NOT NULL,
    Monto DECIMAL(28, 4) NOT NULL DEFAULT 0,
    PRIMARY KEY (CodProd, CodTaxs)
);
INSERT INTO SATAXPRD (CodProd, CodTaxs, Monto) VALUES ('P002', 'IVA', 16.0000);
INSERT INTO SATAXPRD (CodProd, CodTaxs, Monto) VALUES ('P003', 'IVA', 16.0000);

CREATE TABLE SATAXSRV (
    CodServ VARCHAR(15) NOT NULL,
    CodTaxs VARCHAR(5) NOT NULL,
    Monto DECIMAL(28, 4) NOT NULL DEFAULT 0,
    PRIMARY KEY (CodServ, CodTaxs)
);
INSERT INTO SATAXSRV (CodServ, CodTaxs, Monto) VALUES ('S001', 'IVA', 16.0000);

-- Correlatives (CorrelativeValueQuery: ValueStr / ValueInt by FieldName)
CREATE TABLE SACORRELSIS (
    FieldName VARCHAR(30) NOT NULL PRIMARY KEY,
    ValueStr VARCHAR(30) NULL,
    ValueInt INT NOT NULL DEFAULT 0
);
INSERT INTO SACORRELSIS (FieldName, ValueStr, ValueInt) VALUES ('PrxFact', '00000104', 104);
INSERT INTO SACORRELSIS (FieldName, ValueStr, ValueInt) VALUES ('PrxDevol', '00000002', 2);

-- Invoices (TipoFac A = invoice, B = return with Signo -1); every column that SalesQueries reads
CREATE TABLE SAFACT (
    NroUnico INT NOT NULL PRIMARY KEY,
    TipoFac VARCHAR(1) NOT NULL,
    NumeroD VARCHAR(20) NOT NULL,
    Signo INT NOT NULL DEFAULT 1,
    CodEsta VARCHAR(10) NOT NULL,
    CodSucu VARCHAR(5) NOT NULL DEFAULT '00000',
    CodClie VARCHAR(15) NOT NULL,
    CodVend VARCHAR(10) NULL,
    CodUbic VARCHAR(10) NULL,
    CodUsua VARCHAR(10) NULL,
    Descrip VARCHAR(60) NULL,
    ID3 VARCHAR(15) NULL,
    Direc1 VARCHAR(60) NULL,
    Direc2 VARCHAR(60) NULL,
    Direc3 VARCHAR(60) NULL,
    Telef VARCHAR(30) NULL,
    OrdenC VARCHAR(20) NULL,
    NumeroR VARCHAR(20) NULL,
    Notas1 VARCHAR(60) NULL,
    Notas2 VARCHAR(60) NULL,
    Notas3 VARCHAR(60) NULL,
    TaliaDocID VARCHAR(40) NULL,
    FechaI DATETIME NULL,
    FechaE DATETIME NOT NULL,
    FechaT DATETIME NULL,
    FechaV DATETIME NULL,
    Factor DECIMAL(28, 4) NOT NULL DEFAULT 1,
    EsCorrel INT NOT NULL DEFAULT 1,
    TGravable DECIMAL(28, 4) NOT NULL DEFAULT 0,
    TExento DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CostoPrd DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CostoSrv DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Contado DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Credito DECIMAL(28, 4) NOT NULL DEFAULT 0,
    TotalPrd DECIMAL(28, 4) NOT NULL DEFAULT 0,
    TotalSrv DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Monto DECIMAL(28, 4) NULL,
    Descto1 DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Descto2 DECIMAL(28, 4) NOT NULL DEFAULT 0,
    DesctoP DECIMAL(28, 4) NOT NULL DEFAULT 0,
    MtoTax DECIMAL(28, 4) NOT NULL DEFAULT 0,
    MtoTotal DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelE DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelC DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelT DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelA DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelTips DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Cambio DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Cortesia DECIMAL(28, 4) NOT NULL DEFAULT 0
);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, ID3, Direc1, Telef, Notas1, FechaI, FechaE, FechaT, FechaV, TGravable, TExento, CostoPrd, Contado, TotalPrd, Monto, MtoTax, MtoTotal, CancelE, CancelT, Cambio)
VALUES (101, 'A', '00000101', 1, 'CAJA01', 'C001', 'V01', 'ALM1', 'ADMIN', 'José Pérez', 'V-12345678', 'Av. Bolívar 12', '0212-5550101', 'Entrega en tienda', GETDATE(), GETDATE(), GETDATE(), GETDATE(), 50.0000, 0.0000, 30.0000, 58.0000, 50.0000, 50.0000, 8.0000, 58.0000, 60.0000, 0.0000, 2.0000);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, ID3, Direc1, Telef, Notas1, FechaI, FechaE, FechaT, FechaV, TGravable, TExento, CostoPrd, Contado, TotalPrd, Monto, MtoTax, MtoTotal, CancelE, CancelT, CancelA, Cortesia)
VALUES (102, 'A', '00000102', 1, 'CAJA01', 'C003', 'V01', 'ALM1', 'ADMIN', 'María Gómez', 'V-87654321', NULL, NULL, NULL, GETDATE(), GETDATE(), GETDATE(), GETDATE(), 25.0000, 5.0000, 12.0000, 34.0000, 30.0000, 30.0000, 4.0000, 34.0000, 0.0000, 30.0000, 4.0000, 1.0000);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, FechaI, FechaE, FechaT, FechaV, TGravable, CostoPrd, Contado, TotalPrd, Monto, MtoTax, MtoTotal, CancelE)
VALUES (103, 'A', '00000103', 1, 'CAJA02', 'C002', 'V01', 'ALM1', 'ADMIN', 'Comercial Andina, C.A.', GETDATE(), GETDATE(), GETDATE(), GETDATE(), 100.0000, 60.0000, 116.0000, 100.0000, 100.0000, 16.0000, 116.0000, 116.0000);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, FechaI, FechaE, FechaT, FechaV, TGravable, CostoPrd, Contado, TotalPrd, Monto, MtoTax, MtoTotal, CancelE)
VALUES (104, 'B', '00000001', -1, 'CAJA01', 'C001', 'V01', 'ALM1', 'ADMIN', 'José Pérez', GETDATE(), GETDATE(), GETDATE(), GETDATE(), 10.0000, 6.0000, 11.6000, 10.0000, 10.0000, 1.6000, 11.6000, 11.6000);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, FechaI, FechaE, FechaT, FechaV, TGravable, CostoPrd, Credito, TotalPrd, Monto, MtoTax, MtoTotal)
VALUES (90, 'A', '00000090', 1, 'CAJA01', 'C001', 'V01', 'ALM1', 'ADMIN', 'José Pérez', '2024-01-15T10:30:00', '2024-01-15T10:30:00', '2024-01-15T10:30:00', '2024-02-14T00:00:00', 200.0000, 120.0000, 232.0000, 200.0000, 200.0000, 32.0000, 232.0000);
INSERT INTO SAFACT (NroUnico, TipoFac, NumeroD, Signo, CodEsta, CodClie, CodVend, CodUbic, CodUsua, Descrip, FechaI, FechaE, FechaT, FechaV, TGravable, CostoPrd, Contado, TotalPrd, Monto, MtoTax, MtoTotal, CancelE)
VALUES (91, 'A', '00000091', 1, 'CAJA02', 'C003', 'V01', 'ALM1', 'ADMIN', 'María Gómez', '2024-03-02T16:45:00', '2024-03-02T16:45:00', '2024-03-02T16:45:00', '2024-03-02T16:45:00', 40.0000, 25.0000, 46.4000, 40.0000, 40.0000, 6.4000, 46.4000, 46.4000);

-- Invoice lines (ItemDetailQuery; the "Facturacion Por Item" report)
CREATE TABLE SAITEMFAC (
    TipoFac VARCHAR(1) NOT NULL,
    NumeroD VARCHAR(20) NOT NULL,
    NroLinea INT NOT NULL,
    NroLineaC INT NOT NULL DEFAULT 0,
    Signo INT NOT NULL DEFAULT 1,
    CodSucu VARCHAR(5) NOT NULL DEFAULT '00000',
    CodItem VARCHAR(15) NOT NULL,
    CodUbic VARCHAR(10) NULL,
    CodVend VARCHAR(10) NULL,
    CodMeca VARCHAR(10) NULL,
    Refere VARCHAR(15) NULL,
    OTipo VARCHAR(1) NULL,
    ONumero VARCHAR(20) NULL,
    Descrip1 VARCHAR(60) NULL,
    Descrip2 VARCHAR(60) NULL,
    Descrip3 VARCHAR(60) NULL,
    Descrip4 VARCHAR(60) NULL,
    Descrip5 VARCHAR(60) NULL,
    Descrip6 VARCHAR(60) NULL,
    Descrip7 VARCHAR(60) NULL,
    Descrip8 VARCHAR(60) NULL,
    Descrip9 VARCHAR(60) NULL,
    FechaE DATETIME NOT NULL,
    FechaV DATETIME NULL,
    FechaL DATETIME NULL,
    Cantidad DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CantMayor DECIMAL(28, 4) NOT NULL DEFAULT 1,
    Precio DECIMAL(28, 4) NOT NULL DEFAULT 0,
    PriceO DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Costo DECIMAL(28, 4) NOT NULL DEFAULT 0,
    Descto DECIMAL(28, 4) NOT NULL DEFAULT 0,
    TotalItem DECIMAL(28, 4) NOT NULL DEFAULT 0,
    MtoTax DECIMAL(28, 4) NOT NULL DEFAULT 0,
    ExistAnt DECIMAL(28, 4) NOT NULL DEFAULT 0,
    ExistAntU DECIMAL(28, 4) NOT NULL DEFAULT 0,
    EsUnid INT NOT NULL DEFAULT 0,
    EsServ INT NOT NULL DEFAULT 0,
    EsExento INT NOT NULL DEFAULT 0,
    UsaServ INT NOT NULL DEFAULT 0,
    DEsSeri INT NOT NULL DEFAULT 0,
    DEsComp INT NOT NULL DEFAULT 0,
    DEsLote INT NOT NULL DEFAULT 0,
    NroUnicoL INT NOT NULL DEFAULT 0,
    NroLote VARCHAR(20) NULL,
    TaliaDocID VARCHAR(40) NULL,
    TaliaSeat VARCHAR(10) NULL,
    TaliaItemState VARCHAR(10) NULL,
    TaliaCPrinter VARCHAR(20) NULL,
    TaliaUUID VARCHAR(40) NULL,
    TaliaComment VARCHAR(100) NULL,
    TaliaMesa VARCHAR(10) NULL,
    PRIMARY KEY (TipoFac, NumeroD, NroLinea)
);
INSERT INTO SAITEMFAC (TipoFac, NumeroD, NroLinea, Signo, CodItem, CodUbic, CodVend, Refere, Descrip1, FechaE, FechaV, Cantidad, Precio, PriceO, Costo, TotalItem, MtoTax, ExistAnt)
VALUES ('A', '00000101', 1, 1, 'P002', 'ALM1', 'V01', 'P002', 'Café molido 500 g', GETDATE(), GETDATE(), 10.0000, 5.0000, 5.0000, 2.5000, 50.0000, 8.0000, 50.0000);
INSERT INTO SAITEMFAC (TipoFac, NumeroD, NroLinea, Signo, CodItem, CodUbic, CodVend, Refere, Descrip1, FechaE, FechaV, Cantidad, Precio, PriceO, Costo, TotalItem, MtoTax, EsExento)
VALUES ('A', '00000102', 1, 1, 'P001', 'ALM1', 'V01', 'P001', 'Harina de maíz 1 kg', GETDATE(), GETDATE(), 5.0000, 1.0000, 1.0000, 0.8000, 5.0000, 0.0000, 1);
INSERT INTO SAITEMFAC (TipoFac, NumeroD, NroLinea, Signo, CodItem, CodUbic, CodVend, Refere, Descrip1, FechaE, FechaV, Cantidad, Precio, PriceO, Costo, TotalItem, MtoTax)
VALUES ('A', '00000102', 2, 1, 'P003', 'ALM1', 'V01', 'P003', 'Aceite 1 l', GETDATE(), GETDATE(), 10.0000, 2.5000, 2.5000, 1.9000, 25.0000, 4.0000);
INSERT INTO SAITEMFAC (TipoFac, NumeroD, NroLinea, Signo, CodItem, CodUbic, CodVend, Refere, Descrip1, FechaE, FechaV, Cantidad, Precio, PriceO, Costo, TotalItem, MtoTax)
VALUES ('A', '00000103', 1, 1, 'P002', 'ALM1', 'V01', 'P002', 'Café molido 500 g', GETDATE(), GETDATE(), 20.0000, 5.0000, 5.0000, 2.5000, 100.0000, 16.0000);
INSERT INTO SAITEMFAC (TipoFac, NumeroD, NroLinea, Signo, CodItem, CodUbic, CodVend, Refere, Descrip1, FechaE, FechaV, Cantidad, Precio, PriceO, Costo, TotalItem, MtoTax)
VALUES ('B', '00000001', 1, -1, 'P002', 'ALM1', 'V01', 'P002', 'Café molido 500 g', GETDATE(), GETDATE(), 2.0000, 5.0000, 5.0000, 2.5000, 10.0000, 1.6000);

-- Serials of invoice lines (SerialsQuery)
CREATE TABLE SASEPRFAC (
    TipoFac VARCHAR(1) NOT NULL,
    NumeroD VARCHAR(20) NOT NULL,
    NroLinea INT NOT NULL,
    CodItem VARCHAR(15) NOT NULL,
    NroSerial VARCHAR(40) NOT NULL,
    CodUbic VARCHAR(10) NULL,
    PRIMARY KEY (TipoFac, NumeroD, NroLinea, NroSerial)
);
INSERT INTO SASEPRFAC (TipoFac, NumeroD, NroLinea, CodItem, NroSerial, CodUbic) VALUES ('A', '00000101', 1, 'P002', 'SN-0001', 'ALM1');

-- Receivables (TipoCxC '50' = payments; CancelledCxCQuery reads Cancel<kind>)
CREATE TABLE SAACXC (
    NroUnico INT NOT NULL PRIMARY KEY,
    TipoCxC VARCHAR(2) NOT NULL,
    CodClie VARCHAR(15) NOT NULL,
    CodEsta VARCHAR(10) NOT NULL,
    FechaE DATETIME NOT NULL,
    Monto DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelE DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelC DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelT DECIMAL(28, 4) NOT NULL DEFAULT 0,
    CancelA DECIMAL(28, 4) NOT NULL DEFAULT 0
);
INSERT INTO SAACXC (NroUnico, TipoCxC, CodClie, CodEsta, FechaE, Monto, CancelE, CancelT) VALUES (1, '50', 'C001', 'CAJA01', GETDATE(), 100.0000, 40.0000, 60.0000);
INSERT INTO SAACXC (NroUnico, TipoCxC, CodClie, CodEsta, FechaE, Monto, CancelE) VALUES (2, '10', 'C003', 'CAJA01', GETDATE(), 310.2500, 0.0000);

-- Invoices already printed (InvoiceListQuery leaves them out)
CREATE TABLE SAPRINTED_AELO (
    NroUnico INT NOT NULL PRIMARY KEY
);
INSERT INTO SAPRINTED_AELO (NroUnico) VALUES (104);
GO

-- The report views that IrisAnnual opens as SELECT * FROM Query<Title> (ReportMailService.GenerarTable):
-- a DateTime column is formatted by the report's period, decimal columns are money and summed (except those whose
-- name starts with Cant or Exis: quantities), columns starting with Exis / Cost show only when so configured.
CREATE VIEW QueryVentasDiarias AS
SELECT CAST(s.FechaE As Date) AS Fecha, COUNT(*) AS CantFacturas, SUM(s.Monto * s.Signo) AS Monto,
       SUM(s.MtoTax * s.Signo) AS Impuesto, SUM(s.MtoTotal * s.Signo) AS Total
FROM SAFACT s WHERE s.TipoFac IN ('A', 'B')
GROUP BY CAST(s.FechaE As Date);
GO

CREATE VIEW QueryVentasSemanales AS
SELECT MIN(CAST(s.FechaE As Date)) AS Fecha, COUNT(*) AS CantFacturas, SUM(s.MtoTotal * s.Signo) AS Total
FROM SAFACT s WHERE s.TipoFac IN ('A', 'B')
GROUP BY DATEDIFF(DAY, '19000101', s.FechaE) / 7;
GO

CREATE VIEW QueryVentasMensuales AS
SELECT MIN(CAST(s.FechaE As Date)) AS Fecha, COUNT(*) AS CantFacturas, SUM(s.MtoTotal * s.Signo) AS Total
FROM SAFACT s WHERE s.TipoFac IN ('A', 'B')
GROUP BY CONVERT(VARCHAR(7), s.FechaE, 120);
GO

CREATE VIEW QueryVentasAnuales AS
SELECT CAST(CONVERT(VARCHAR(4), s.FechaE, 120) AS INT) AS Anio, COUNT(*) AS CantFacturas, SUM(s.MtoTotal * s.Signo) AS Total
FROM SAFACT s WHERE s.TipoFac IN ('A', 'B')
GROUP BY CONVERT(VARCHAR(4), s.FechaE, 120);
GO

CREATE VIEW QueryFacturacionPorItem AS
SELECT i.CodItem AS Codigo, MAX(i.Descrip1) AS Descripcion, SUM(i.Cantidad * i.Signo) AS Cantidad,
       SUM(i.Costo * i.Cantidad * i.Signo) AS Costo, SUM(i.TotalItem * i.Signo) AS Total
FROM SAITEMFAC i WHERE i.TipoFac IN ('A', 'B') AND CAST(i.FechaE As Date) = CONVERT(date, GETDATE())
GROUP BY i.CodItem;
GO

CREATE VIEW QueryFacturacionPorTipo AS
SELECT CASE s.TipoFac WHEN 'A' THEN 'Facturas' ELSE 'Devoluciones' END AS Tipo, COUNT(*) AS CantDocumentos,
       SUM(s.MtoTax * s.Signo) AS Impuesto, SUM(s.MtoTotal * s.Signo) AS Total
FROM SAFACT s WHERE s.TipoFac IN ('A', 'B') AND CAST(s.FechaE As Date) = CONVERT(date, GETDATE())
GROUP BY s.TipoFac;
GO

CREATE VIEW QueryExistenciaMenorAMinimo AS
SELECT p.CodProd AS Codigo, p.Descrip AS Descripcion, p.Existen AS Existencia, p.Minimo AS Minimo, p.CostPro AS Costo
FROM SAPROD p WHERE p.Existen < p.Minimo;
GO
