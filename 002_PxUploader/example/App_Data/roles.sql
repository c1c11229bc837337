-- tabel SqliteRoleProvider, dengan satu pengguna dalam satu role
CREATE TABLE IF NOT EXISTS Roles (Rolename TEXT NOT NULL, ApplicationName TEXT NOT NULL, PRIMARY KEY (Rolename, ApplicationName));
CREATE TABLE IF NOT EXISTS UsersInRoles (Username TEXT NOT NULL, Rolename TEXT NOT NULL, ApplicationName TEXT NOT NULL, PRIMARY KEY (Username, Rolename, ApplicationName));
INSERT OR IGNORE INTO Roles VALUES ('Uploader', '/');
INSERT OR IGNORE INTO UsersInRoles VALUES ('budi', 'Uploader', '/');
