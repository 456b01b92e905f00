-- Stand-in for the platform's own database tables (MariaDB): the company, the e-mail templates,
-- the SMTP settings, the books, the supplier catalogue and the SAT documents the platform
-- downloads. The product's own tables are created by option ANAE (its book structure).

CREATE TABLE IF NOT EXISTS Compania (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Rfc VARCHAR(13) NOT NULL,
  RazonSocial VARCHAR(250) NOT NULL
);
INSERT INTO Compania (Rfc, RazonSocial)
SELECT 'EMP010101AAA', 'Empresa Demostracion SA de CV' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Compania);

CREATE TABLE IF NOT EXISTS EmailTemplate (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL UNIQUE,
  Subject VARCHAR(250) NOT NULL,
  Body TEXT NOT NULL
);
INSERT IGNORE INTO EmailTemplate (Nombre, Subject, Body) VALUES
('Plantilla ERP 1', 'Complemento de pago pendiente', '<p>@Empresa le informa que no ha recibido el complemento del pago de @monto (@letra) realizado el @FechaPago.</p>@tabla'),
('Plantilla ERP 2', 'Complemento de pago con diferencias', '<p>@Empresa encontro diferencias en el complemento del pago de @monto (@letra) realizado el @FechaPago.</p>@tabla'),
('Plantilla ERP 3', 'Complemento de pago con diferencias (plazo cumplido)', '<p>@Empresa le recuerda corregir el complemento del pago de @monto (@letra) realizado el @FechaPago.</p>@tabla'),
('Plantilla ERP 4', 'Complemento de pago cancelado', '<p>@Empresa le informa que el complemento del pago de @monto (@letra) realizado el @FechaPago esta cancelado.</p>@tabla'),
('Plantilla ERP 5', 'Complemento de pago con diferencias (seguimiento)', '<p>@Empresa da seguimiento al complemento del pago de @monto (@letra) realizado el @FechaPago.</p>@tabla'),
('Plantilla ERP 6', 'UUID de factura distinto en el complemento', '<p>@Empresa encontro un UUID de factura distinto en el complemento del pago de @monto (@letra) realizado el @FechaPago.</p>@tabla');

CREATE TABLE IF NOT EXISTS ClientConfiguration (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  SmtpServer VARCHAR(250) NOT NULL,
  SmtpPort INT NOT NULL,
  SmtpLogin VARCHAR(250) NOT NULL,
  SmtpPass VARCHAR(250) NOT NULL,
  SmtpSSL TINYINT(1) NOT NULL
);
INSERT INTO ClientConfiguration (SmtpServer, SmtpPort, SmtpLogin, SmtpPass, SmtpSSL)
SELECT '127.0.0.1', 8025, 'pagos@empresa.test', '', 0 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM ClientConfiguration);

CREATE TABLE IF NOT EXISTS Books (
  Id INT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL UNIQUE
);
INSERT IGNORE INTO Books (Id, Nombre) VALUES (1, 'PagosConciliados');

CREATE TABLE IF NOT EXISTS Proveedores (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Rfc VARCHAR(13) NOT NULL,
  RazonSocial VARCHAR(250) NULL,
  Correo VARCHAR(500) NULL
);

-- SAT documents (CFDI) downloaded by the platform: invoices ('I') and payment complements ('P').
-- Cancelado: cancelled in SAT; Sustituido: replaced by another CFDI; EnArchivoEmpresa: the XML is
-- in the company's archive.
CREATE TABLE IF NOT EXISTS SAT_Comprobantes (
  UUID VARCHAR(36) PRIMARY KEY,
  TipoComprobante CHAR(1) NOT NULL,
  Serie VARCHAR(25) NULL,
  Folio VARCHAR(40) NULL,
  RFCEmisor VARCHAR(13) NOT NULL,
  NombreEmisor VARCHAR(250) NULL,
  RFCReceptor VARCHAR(13) NOT NULL,
  FechaEmision DATETIME NOT NULL,
  FechaTimbrado DATETIME NOT NULL,
  Moneda VARCHAR(3) NULL,
  TipoCambio DOUBLE NULL,
  Total DOUBLE NULL,
  MetodoPago VARCHAR(3) NULL,
  Cancelado TINYINT(1) NOT NULL DEFAULT 0,
  Sustituido TINYINT(1) NOT NULL DEFAULT 0,
  EnArchivoEmpresa TINYINT(1) NOT NULL DEFAULT 0
);

-- Lines of the payment complements: one per related invoice (DoctoRelacionado).
CREATE TABLE IF NOT EXISTS SAT_PagosDoctoRelacionado (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UUIDPago VARCHAR(36) NOT NULL,
  FechaPago DATETIME NOT NULL,
  FormaPago VARCHAR(2) NULL,
  MonedaP VARCHAR(3) NULL,
  TipoCambioP DOUBLE NULL,
  Monto DOUBLE NOT NULL,
  UUIDFactura VARCHAR(36) NOT NULL,
  SerieFactura VARCHAR(25) NULL,
  FolioFactura VARCHAR(40) NULL,
  MonedaDR VARCHAR(3) NULL,
  TipoCambioDR DOUBLE NULL,
  NumParcialidad INT NULL,
  ImpSaldoAnt DOUBLE NULL,
  ImpPagado DOUBLE NULL,
  ImpSaldoInsoluto DOUBLE NULL,
  INDEX (UUIDPago),
  INDEX (UUIDFactura)
);
