-- Book structure of WelteRix (MariaDB), applied by option ANAE / CHKAUTO (ChkAuditaNET).
-- Each step starts with a line "-- STEP <Name> <TABLE|PROCEDURE|DATA> <object>" and its block is
-- sent as one command. TABLE and PROCEDURE run only when the object is missing from
-- information_schema; DATA runs only when the table <object> is empty.

-- STEP ConfigERP TABLE ConfigERP
CREATE TABLE ConfigERP (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TxtPath VARCHAR(500) NOT NULL DEFAULT '',
  ErroresPath VARCHAR(500) NOT NULL DEFAULT '',
  ExitososPath VARCHAR(500) NOT NULL DEFAULT '',
  DiferenciaCantidades DECIMAL(18,2) NOT NULL DEFAULT 0,
  FechaEntradaVigor DATETIME NOT NULL DEFAULT '2000-01-01'
);

-- STEP ConfigERPPlantillas TABLE ConfigERPPlantillas
CREATE TABLE ConfigERPPlantillas (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  ConfigERPId INT NOT NULL,
  Numero INT NOT NULL,
  DiasMinimo INT NOT NULL DEFAULT 0,
  DiasMaximo INT NOT NULL DEFAULT 0,
  UNIQUE KEY UK_ConfigERPPlantillas (ConfigERPId, Numero)
);

-- STEP ConfigERPDefault DATA ConfigERP
INSERT INTO ConfigERP (TxtPath, ErroresPath, ExitososPath, DiferenciaCantidades, FechaEntradaVigor)
VALUES ('', '', '', 0, '2000-01-01');

-- STEP ConfigERPPlantillasDefault DATA ConfigERPPlantillas
INSERT INTO ConfigERPPlantillas (ConfigERPId, Numero, DiasMinimo, DiasMaximo)
SELECT c.Id, n.Numero, 0, 0
FROM (SELECT MIN(Id) AS Id FROM ConfigERP) c
JOIN (SELECT 1 AS Numero UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6) n
WHERE c.Id IS NOT NULL;

-- STEP gMaestraSAT TABLE gMaestraSAT
CREATE TABLE gMaestraSAT (
  Libro VARCHAR(100) NOT NULL PRIMARY KEY,
  Folio INT NOT NULL DEFAULT 0
);

-- STEP PagosERP TABLE PagosERP
CREATE TABLE PagosERP (
  IdPagoERP INT AUTO_INCREMENT PRIMARY KEY,
  Version VARCHAR(10) NULL,
  RFCEmisor VARCHAR(20) NULL,
  OrigenComprobante VARCHAR(10) NULL,
  TipoComprobante VARCHAR(10) NULL,
  NoDocumentoPago VARCHAR(100) NULL,
  SeriePago VARCHAR(100) NULL,
  FolioPago VARCHAR(100) NULL,
  UUIDPago VARCHAR(50) NULL,
  ClaveProveedor VARCHAR(100) NULL,
  RFCProveedor VARCHAR(20) NULL,
  RazonSocialProveedor VARCHAR(255) NULL,
  FechaPago DATETIME NULL,
  FormaPago VARCHAR(10) NULL,
  Moneda VARCHAR(10) NULL,
  TipoCambio DOUBLE NULL,
  MontoPago DOUBLE NULL,
  FechaRegistro DATETIME NULL,
  SerieFactura VARCHAR(100) NULL,
  FolioFactura VARCHAR(100) NULL,
  UUIDFactura VARCHAR(50) NULL,
  FechaFacturacion DATETIME NULL,
  MonedaDR VARCHAR(10) NULL,
  TipoCambioDR DOUBLE NULL,
  Parcialidad VARCHAR(20) NULL,
  ImporteFactura DOUBLE NULL,
  ImportePagado DOUBLE NULL,
  SaldoFactura DOUBLE NULL,
  Departamento VARCHAR(255) NULL,
  ReferenciaERP VARCHAR(255) NULL,
  MetodoPago VARCHAR(10) NULL,
  Comentarios TEXT NULL,
  INDEX IX_PagosERP_Origen (OrigenComprobante, FechaPago)
);

-- STEP PagosConciliadosEnc TABLE PagosConciliadosEnc
CREATE TABLE PagosConciliadosEnc (
  CVE_ENC INT AUTO_INCREMENT PRIMARY KEY,
  RFCEmpresa VARCHAR(20) NULL,
  OrigenComprobante VARCHAR(10) NULL,
  TipoComprobante VARCHAR(10) NULL,
  NoDocumentoPago VARCHAR(100) NULL,
  FolioPago VARCHAR(100) NULL,
  SeriePago VARCHAR(100) NULL,
  UUIDPago VARCHAR(50) NULL,
  Clave VARCHAR(100) NULL,
  RFC VARCHAR(20) NULL,
  RazonSocial VARCHAR(255) NULL,
  FormaPago VARCHAR(10) NULL,
  Moneda VARCHAR(10) NULL,
  FechaPago DATETIME NULL,
  FechaTimbradoSAT VARCHAR(30) NULL,
  FechaFacturacionSAT VARCHAR(30) NULL,
  TipoCambio DOUBLE NULL,
  MontoPago DOUBLE NULL,
  ExisteEmpresa TINYINT(1) NULL,
  UUIDPagoSAT VARCHAR(50) NULL,
  FechaPagoSAT VARCHAR(30) NULL,
  RFCEmisorSAT VARCHAR(20) NULL,
  NombreEmisorSAT VARCHAR(255) NULL,
  RFCReceptorSAT VARCHAR(20) NULL,
  MonedaSAT VARCHAR(10) NULL,
  TipoCambioSAT DOUBLE NULL,
  MontoPagoSAT DOUBLE NULL,
  CorreoProveedor VARCHAR(500) NULL,
  Mensajes TEXT NULL,
  Errores TEXT NULL,
  DatosCorrectos TINYINT(1) NULL,
  FacturaConciliadoManual TINYINT(1) NULL,
  NUM_DOC INT NULL,
  ExisteSAT TINYINT(1) NULL,
  Plantillas VARCHAR(20) NULL,
  Notificar TINYINT(1) NULL,
  Obligatorio TINYINT(1) NULL,
  EstatusPagoSAT TINYINT(1) NULL,
  EstatusPagoERPEnSAT TINYINT(1) NULL,
  SustitucionPago TINYINT(1) NULL,
  DocumentoPagoUUIDMAESTRA VARCHAR(200) NULL,
  CVE_BLOQ INT NULL,
  FHA_ALTA DATETIME NULL,
  FHA_CAMBIO DATETIME NULL,
  USUARIO VARCHAR(50) NULL,
  ULTIMOUSR VARCHAR(50) NULL,
  ACTUALIZADO TINYINT(1) NULL,
  NUMDOCPADRE INT NULL,
  BLQPADRE INT NULL,
  CONT_ENC INT NULL,
  INDEX IX_PagosConciliadosEnc_Origen (OrigenComprobante, FechaPago),
  INDEX IX_PagosConciliadosEnc_NumDoc (NUM_DOC)
);

-- STEP PagosConciliadosDet TABLE PagosConciliadosDet
CREATE TABLE PagosConciliadosDet (
  CVE_ENC INT AUTO_INCREMENT PRIMARY KEY,
  IdPagoERP INT NULL,
  NoDocumentoPago VARCHAR(100) NULL,
  SerieFactura VARCHAR(100) NULL,
  FolioFactura VARCHAR(100) NULL,
  UUIDFactura VARCHAR(50) NULL,
  FechaRegistro DATETIME NULL,
  FechaFacturacion DATETIME NULL,
  MonedaDR VARCHAR(10) NULL,
  TipoCambioDR DOUBLE NULL,
  Parcialidad VARCHAR(20) NULL,
  ImporteFactura DOUBLE NULL,
  ImportePagado DOUBLE NULL,
  SaldoFactura DOUBLE NULL,
  Departamento VARCHAR(255) NULL,
  ReferenciaERP VARCHAR(255) NULL,
  MetodoPago VARCHAR(10) NULL,
  Comentarios TEXT NULL,
  UUIDFacturaSAT VARCHAR(50) NULL,
  MonedaDRSAT VARCHAR(10) NULL,
  TipoCambioDRSAT DOUBLE NULL,
  ImportePagadoSAT DOUBLE NULL,
  ImporteFacturaSAT DOUBLE NULL,
  MetodoPagoSAT VARCHAR(10) NULL,
  DiferenciaFactura DECIMAL(18,6) NULL,
  DiferenciaPago DECIMAL(18,6) NULL,
  ExisteSAT TINYINT(1) NULL,
  ExisteEmpresa TINYINT(1) NULL,
  EstatusPagoSAT TINYINT(1) NULL,
  EstatusPagoERPEnSAT TINYINT(1) NULL,
  SustitucionPago TINYINT(1) NULL,
  EstatusFacturaSAT TINYINT(1) NULL,
  EstatusFacturaERPEnSAT TINYINT(1) NULL,
  SustitucionFactura TINYINT(1) NULL,
  CambioEstatus TINYINT(1) NULL,
  FacturaConciliadoManual TINYINT(1) NULL,
  NUM_DOC INT NULL,
  Mensajes TEXT NULL,
  DatosCorrectos TINYINT(1) NULL,
  Errores TEXT NULL,
  TipoError TEXT NULL,
  Obligatorio TINYINT(1) NULL,
  DocumentopagoUUIDMAESTRA VARCHAR(200) NULL,
  CVE_BLOQ INT NULL,
  FHA_ALTA DATETIME NULL,
  FHA_CAMBIO DATETIME NULL,
  USUARIO VARCHAR(50) NULL,
  ULTIMOUSR VARCHAR(50) NULL,
  ACTUALIZADO TINYINT(1) NULL,
  NUMDOCPADRE INT NULL,
  BLQPADRE INT NULL,
  CONT_ENC INT NULL,
  INDEX IX_PagosConciliadosDet_NumDoc (NUM_DOC)
);

-- STEP ConciliacionManualREP TABLE ConciliacionManualREP
CREATE TABLE ConciliacionManualREP (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  NoDocumentoPago VARCHAR(100) NOT NULL,
  UUIDPagoSAT VARCHAR(50) NOT NULL DEFAULT '',
  Accion VARCHAR(50) NOT NULL,
  Usuario VARCHAR(50) NULL,
  Fecha DATETIME NOT NULL,
  INDEX IX_ConciliacionManualREP_Documento (NoDocumentoPago, UUIDPagoSAT)
);

-- STEP usp_PAGOSERP_CONCILIAR PROCEDURE usp_PAGOSERP_CONCILIAR
CREATE PROCEDURE usp_PAGOSERP_CONCILIAR(IN FHAINI DATE, IN FHAFIN DATE, IN TIPO VARCHAR(10), IN RFC VARCHAR(20), IN ISRFCorNDP VARCHAR(10))
BEGIN
  DECLARE vMensaje TEXT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 vMensaje = MESSAGE_TEXT;
    DROP TEMPORARY TABLE IF EXISTS tmpPagosConciliar;
    SELECT vMensaje AS ERRORMESSAGE;
  END;

  DELETE d FROM PagosConciliadosDet d JOIN PagosConciliadosEnc h ON h.NUM_DOC = d.NUM_DOC
  WHERE h.OrigenComprobante = TIPO AND h.FechaPago >= FHAINI AND h.FechaPago < FHAFIN + INTERVAL 1 DAY
    AND (RFC = '' OR h.RFCEmpresa = RFC OR h.RFC = RFC);
  DELETE h FROM PagosConciliadosEnc h
  WHERE h.OrigenComprobante = TIPO AND h.FechaPago >= FHAINI AND h.FechaPago < FHAFIN + INTERVAL 1 DAY
    AND (RFC = '' OR h.RFCEmpresa = RFC OR h.RFC = RFC);

  DROP TEMPORARY TABLE IF EXISTS tmpPagosConciliar;
  CREATE TEMPORARY TABLE tmpPagosConciliar (
    TipoCambio DOUBLE NOT NULL, MontoPago DOUBLE NOT NULL, TipoCambioSAT DOUBLE NOT NULL, MontoPagoSAT DOUBLE NOT NULL,
    ExisteSAT TINYINT(1) NOT NULL, ExisteEmpresa TINYINT(1) NOT NULL, EstatusPagoSAT TINYINT(1) NOT NULL,
    SustitucionPago TINYINT(1) NOT NULL, EstatusFacturaERPEnSAT TINYINT(1) NOT NULL, EstatusPagoERPEnSAT TINYINT(1) NOT NULL,
    EstatusFacturaSAT TINYINT(1) NOT NULL, SustitucionFactura TINYINT(1) NOT NULL, CambioEstatus TINYINT(1) NOT NULL,
    FacturaConciliadoManual TINYINT(1) NOT NULL, DiferenciaPago DECIMAL(18,6) NULL, DiferenciaFactura DECIMAL(18,6) NULL
  )
  SELECT p.IdPagoERP, p.RFCEmisor AS RFCEmpresa, p.OrigenComprobante, p.TipoComprobante, p.NoDocumentoPago, p.SeriePago, p.FolioPago,
    p.UUIDPago, p.ClaveProveedor AS Clave, p.RFCProveedor AS RFC, p.RazonSocialProveedor AS RazonSocial, p.FechaPago, p.FormaPago, p.Moneda,
    COALESCE(p.TipoCambio, 0) AS TipoCambio, COALESCE(p.MontoPago, 0) AS MontoPago, p.FechaRegistro, p.SerieFactura, p.FolioFactura,
    p.UUIDFactura, p.FechaFacturacion, p.MonedaDR, COALESCE(p.TipoCambioDR, 0) AS TipoCambioDR, p.Parcialidad, p.ImporteFactura,
    p.ImportePagado, p.SaldoFactura, p.Departamento, p.ReferenciaERP, p.MetodoPago, p.Comentarios,
    d.Id IS NOT NULL AS ExisteSAT, d.UUIDPago AS UUIDPagoSAT, DATE_FORMAT(d.FechaPago, '%Y-%m-%d %H:%i:%s') AS FechaPagoSAT,
    c.RFCEmisor AS RFCEmisorSAT, c.NombreEmisor AS NombreEmisorSAT, c.RFCReceptor AS RFCReceptorSAT,
    DATE_FORMAT(c.FechaTimbrado, '%Y-%m-%d %H:%i:%s') AS FechaTimbradoSAT, DATE_FORMAT(f.FechaEmision, '%Y-%m-%d %H:%i:%s') AS FechaFacturacionSAT,
    d.MonedaP AS MonedaSAT, COALESCE(d.TipoCambioP, 0) AS TipoCambioSAT, COALESCE(d.Monto, 0) AS MontoPagoSAT,
    d.UUIDFactura AS UUIDFacturaSAT, d.MonedaDR AS MonedaDRSAT, d.TipoCambioDR AS TipoCambioDRSAT, d.ImpPagado AS ImportePagadoSAT,
    f.Total AS ImporteFacturaSAT, f.MetodoPago AS MetodoPagoSAT,
    COALESCE(c.EnArchivoEmpresa, 0) AS ExisteEmpresa, COALESCE(c.Cancelado, 0) AS EstatusPagoSAT, COALESCE(c.Sustituido, 0) AS SustitucionPago,
    COALESCE(fe.Cancelado, 0) AS EstatusFacturaERPEnSAT, COALESCE(pe.Cancelado, 0) AS EstatusPagoERPEnSAT,
    COALESCE(f.Cancelado, 0) AS EstatusFacturaSAT, COALESCE(f.Sustituido, 0) AS SustitucionFactura, 0 AS CambioEstatus,
    (SELECT pr.Correo FROM Proveedores pr WHERE pr.Rfc = p.RFCProveedor ORDER BY pr.Id LIMIT 1) AS CorreoProveedor,
    EXISTS (SELECT 1 FROM ConciliacionManualREP m WHERE m.NoDocumentoPago = p.NoDocumentoPago AND m.UUIDPagoSAT = d.UUIDPago
      AND m.Accion = 'FORZADO') AS FacturaConciliadoManual,
    NULL AS DiferenciaPago, NULL AS DiferenciaFactura
  FROM (
    SELECT e.*,
      (SELECT s.Id FROM SAT_PagosDoctoRelacionado s JOIN SAT_Comprobantes sc ON sc.UUID = s.UUIDPago AND sc.TipoComprobante = 'P'
       WHERE s.UUIDFactura = e.UUIDFactura
          OR (e.FolioFactura <> '' AND s.FolioFactura = e.FolioFactura AND COALESCE(s.SerieFactura, '') = COALESCE(e.SerieFactura, '')
              AND ((TIPO = 'P' AND sc.RFCEmisor = e.RFCProveedor AND sc.RFCReceptor = e.RFCEmisor)
                OR (TIPO <> 'P' AND sc.RFCEmisor = e.RFCEmisor AND sc.RFCReceptor = e.RFCProveedor)))
       ORDER BY COALESCE(s.UUIDPago = e.UUIDPago, 0) DESC, COALESCE(s.UUIDFactura = e.UUIDFactura, 0) DESC,
         COALESCE(CAST(s.NumParcialidad AS CHAR) = e.Parcialidad, 0) DESC, sc.Cancelado, sc.FechaTimbrado DESC
       LIMIT 1) AS IdSAT
    FROM PagosERP e
    WHERE e.OrigenComprobante = TIPO AND e.FechaPago >= FHAINI AND e.FechaPago < FHAFIN + INTERVAL 1 DAY
      AND (RFC = '' OR e.RFCEmisor = RFC OR e.RFCProveedor = RFC)
  ) p
  LEFT JOIN SAT_PagosDoctoRelacionado d ON d.Id = p.IdSAT
  LEFT JOIN SAT_Comprobantes c ON c.UUID = d.UUIDPago
  LEFT JOIN SAT_Comprobantes f ON f.UUID = d.UUIDFactura
  LEFT JOIN SAT_Comprobantes fe ON fe.UUID = p.UUIDFactura
  LEFT JOIN SAT_Comprobantes pe ON pe.UUID = p.UUIDPago
  ORDER BY p.FechaPago, p.NoDocumentoPago, p.IdPagoERP;

  SELECT * FROM tmpPagosConciliar;
  DROP TEMPORARY TABLE tmpPagosConciliar;
END
