-- TrialMaster_JCASV2：JCA サーバーのマスタのスキーマ
CREATE TABLE JCA_EOSStatus (
	VenderCD int NOT NULL PRIMARY KEY,
	EOSKBN int NOT NULL,  -- EOS区分
	Status int NOT NULL   -- 1：発注ファイルを受信済み（処理済み）
)
GO
