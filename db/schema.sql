-- Schema of the database that TestOldDB, FrmTestSourceCode, TestDBForWinform and the libraries use,
-- in PostgreSQL's dialect (the SQL Server stand-in in stubs/ runs every statement on PostgreSQL).
-- Loaded by stubs/start.sh.
CREATE SCHEMA IF NOT EXISTS dbo;

-- The table the programs query.
CREATE TABLE IF NOT EXISTS dbo.MyTable (
    ID   int,
    Name varchar(100)
);

-- Sequence numbers kept per table, for DBEngine.GetMaxSeqNo.
CREATE TABLE IF NOT EXISTS dbo.SeqNo (
    TableName varchar(128) PRIMARY KEY,
    SeqNum    int NOT NULL
);

CREATE OR REPLACE PROCEDURE dbo.sp_Gen_GetMaxSeqNo(strTableName varchar, intIncrement int, INOUT intSeqNum int)
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO dbo.SeqNo (TableName, SeqNum) VALUES (strTableName, intIncrement)
    ON CONFLICT (TableName) DO UPDATE SET SeqNum = dbo.SeqNo.SeqNum + EXCLUDED.SeqNum
    RETURNING SeqNum INTO intSeqNum;
END $$;

-- Rows written by Obrerix.Common.Logging.SQLServerLogging (LogSQLTable).
CREATE TABLE IF NOT EXISTS dbo.AppLog (
    LogSource  varchar(200),
    LogLevel   varchar(20),
    LogMessage text,
    LogTime    timestamp
);
