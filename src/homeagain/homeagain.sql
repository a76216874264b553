-- The local database's tables; the build makes homeagain.sdf from this where there is none yet.
CREATE TABLE packetinfo (datetime DATETIME, packetlength INT, sourceip NVARCHAR(50), soureport INT, destinationip NVARCHAR(50), destinationport INT, sourcehost NVARCHAR(50), destinationhost NVARCHAR(50), process NVARCHAR(100));
CREATE TABLE process (procname NVARCHAR(100) NOT NULL PRIMARY KEY, action NVARCHAR(20));
