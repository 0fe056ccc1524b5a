-- The tables of the bank account applets. Keys of 0 and below mean "none" to the applets.
CREATE TABLE ContactIdentity (IdentityKey INTEGER PRIMARY KEY, LastName TEXT, FirstName TEXT, SSN TEXT);
CREATE TABLE IdentityBanking (IdentityBankingKey INTEGER PRIMARY KEY AUTOINCREMENT, IdentityKey INTEGER REFERENCES ContactIdentity,
    BankRoutingNumber TEXT, Bank TEXT, BankBranch TEXT, BankAccountName TEXT, BankAccountNumber TEXT, BankAccountType TEXT,
    MaximumAmount TEXT, EffectiveDate TEXT, DDTransmitDate TEXT, DDStatus TEXT, DirectDebitExpireDate TEXT, ExpireReason TEXT,
    IncludeDonation TEXT);
CREATE TABLE BankRoutingTable (RoutingNumber TEXT, BankName TEXT, BranchName TEXT);
CREATE TABLE DirectDebitSetup (DirectDebitSetupKey INTEGER PRIMARY KEY, IsPrenote INTEGER);
INSERT INTO DirectDebitSetup (DirectDebitSetupKey, IsPrenote) VALUES (1, 1);
