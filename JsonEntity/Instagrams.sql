CREATE TABLE IF NOT EXISTS Instagrams (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    InstagramId TEXT,
    Text TEXT,
    MediaSharedeUrl TEXT,
    UserName TEXT,
    LinkUrl TEXT,
    MediaType TEXT,
    CreateDate DATETIME NOT NULL,
    ModifyDate DATETIME NOT NULL,
    Status TEXT
);
