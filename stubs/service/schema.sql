-- Stand-in for the TorraNor service's state database (sysstate). The service itself is a host
-- program that is not rebuilt; this is the schema of the four tables the client reads, with the
-- columns in the order UpdateManager reads them by position.
create table if not exists processes (Id text, Name text, ProcId integer, Username text, SendRate real, RecvRate real);
create table if not exists connections (Id text, ProcId integer, DataSent integer, DataRecv integer, SendRate real, RecvRate real, Host text, Port integer, IP text);
-- The client orders the log by a column named datetime: it mirrors UTC_Datetime, last so that
-- the positions read stay as they are.
create table if not exists log (Id text, SeverityLevel integer, TypeId integer, UTC_Datetime text, Message text, datetime text generated always as (UTC_Datetime) virtual);
-- date is yyyymmdd; typeId 0 is the threat count.
create table if not exists stats (date integer, typeId integer, count integer);
