-- WebEOS_EDISV：Web EOS の利用者のスキーマ
CREATE TABLE mstEosUser (
	UserCD int NOT NULL,    -- ベンダーCD
	UserType int NOT NULL,  -- 1：業者
	EosType int NOT NULL,   -- 1：TXT（T）、2：SNF（J）、3：TXT（F）
	PRIMARY KEY (UserCD, UserType)
)
GO
