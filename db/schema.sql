-- PostgreSQL schema of what RevisionManagement reads and writes.

-- The code's SQL Server ISNULL.
CREATE FUNCTION isnull(anyelement, anyelement) RETURNS anyelement
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

CREATE TABLE REV_SERIES_HDR_MST (
    REV_SERIES_ID     integer PRIMARY KEY,
    DESCR             varchar(100) NOT NULL,
    SRV_ID            integer,
    LAST_EDITED_BY    varchar(100),
    LAST_EDITED_ON    timestamp,
    IS_DEFAULT        integer NOT NULL DEFAULT 0,
    USE_MINOR         integer NOT NULL DEFAULT 0,
    IS_DOC_SERIES     integer NOT NULL DEFAULT 1,
    IS_BOM_SERIES     integer NOT NULL DEFAULT 0,
    IS_PROJECT_SERIES integer NOT NULL DEFAULT 0
);

CREATE TABLE REV_SERIES_DTL_MSTR (
    REV_SERIES_ID         integer NOT NULL REFERENCES REV_SERIES_HDR_MST ON DELETE CASCADE,
    INTERNAL_REV_NO       integer NOT NULL,
    EXTERNAL_REV_NO       varchar(20) NOT NULL,
    EXTERNAL_REV_NO_MINOR varchar(20),
    PRIMARY KEY (REV_SERIES_ID, INTERNAL_REV_NO)
);

-- The default revision series.
CREATE VIEW CONFIG_DOC AS
    SELECT REV_SERIES_ID FROM REV_SERIES_HDR_MST WHERE IS_DEFAULT = 1;

-- System-wide control settings: one row.
CREATE TABLE SYS_CONFIG (
    USE_MINOR_FIRST_APPROVAL_ONLY integer NOT NULL DEFAULT 0,
    CAN_CHANGE_REV_IN_ORDER       integer NOT NULL DEFAULT 1
);
INSERT INTO SYS_CONFIG DEFAULT VALUES;

-- Projects; USE_MINOR_FIRST_APPROVAL_ONLY overrides SYS_CONFIG's where it is set.
CREATE TABLE ORDER_MASTER (
    ORDER_ID                      integer PRIMARY KEY,
    REV_SERIES_ID                 integer,
    DOC_REV_SERIES_ID             integer,
    USE_MINOR_FIRST_APPROVAL_ONLY integer
);

-- Document genealogies.
CREATE TABLE DP_LEVEL_DOC (
    GENO_KEY           integer PRIMARY KEY,
    REVISION_SERIES_ID integer
);

CREATE TABLE DOC_INFO (
    IDOC_ID       integer PRIMARY KEY,
    INT_REV_NO    integer,
    REV_SERIES_ID integer,
    REV_NO_VALUE  varchar(20),
    REV_NO_INDEX  integer
);
