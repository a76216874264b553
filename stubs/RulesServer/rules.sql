-- The stand-in rules server's tables, made when its data file is new. userid and procid are identities.
CREATE TABLE [user] (userid INTEGER PRIMARY KEY, username NVARCHAR(50), password NVARCHAR(50));
CREATE TABLE [proc] (procid INTEGER PRIMARY KEY, procname NVARCHAR(100), description NVARCHAR(255));
CREATE TABLE user_proc_bridge (userid INT, procid INT, action NVARCHAR(20));
