-- dbOrder_TM：発注データベースのスキーマ（SQL Server とスタンドインの両方で実行できる T-SQL）
CREATE TABLE mstControl (
	MST_JCA_STATUS int NOT NULL,                -- 業務管理のステータス（1：送信済み）
	MST_JCA_STATUSUpdateTime datetime NOT NULL  -- ステータスの更新日時
)
GO
CREATE TABLE JFTFileHistoryInfo (
	VenderCD int NOT NULL,       -- ベンダーCD
	STRYmdhms datetime NOT NULL, -- JFT サーバーのファイル時刻
	FlSts int NOT NULL           -- ファイル件数
)
GO
CREATE TABLE mstStore (
	CompanyCD int NOT NULL,
	StoreCD int NOT NULL,
	CompanyName varchar(40) NOT NULL,
	StoreName varchar(40) NOT NULL,
	PRIMARY KEY (CompanyCD, StoreCD)
)
GO
CREATE TABLE mstVender (
	VenderCD int NOT NULL PRIMARY KEY,
	VenderName varchar(40) NOT NULL,
	Tel varchar(12) NOT NULL,
	EOSKBN int NOT NULL,  -- EOS区分（1：直、3：同、その他：標準）
	JFTKBN int NOT NULL   -- 1：JFT でも送る
)
GO
CREATE TABLE mstTogether (
	VenderCD int NOT NULL,   -- ベンダーCD
	DeptCD int NOT NULL,     -- 部門CD
	TogetherCD int NOT NULL, -- 共配先CD（mstVender）
	PRIMARY KEY (VenderCD, DeptCD)
)
GO
CREATE TABLE trnOrderHeader (
	SlipNO int NOT NULL PRIMARY KEY, -- 伝票NO
	CompanyCD int NOT NULL,
	StoreCD int NOT NULL,
	DeptCD int NOT NULL,
	SlipKBN int NOT NULL,            -- 伝票区分
	OrderDate datetime NOT NULL,
	DeliveryDate datetime NOT NULL,
	VenderCD int NOT NULL,
	Bin int NULL,                    -- 便
	OrderType int NOT NULL,          -- 15：客注
	Status int NOT NULL,             -- 0：未出力
	OrderCategory int NULL           -- sp_OrderCategoryUpdate：0 は個別、部門CD はその部門の共配
)
GO
CREATE TABLE trnOrderDetail (
	SlipNO int NOT NULL,
	LineNO int NOT NULL,
	JAN varchar(13) NOT NULL,
	MakerItemNO varchar(20) NOT NULL,
	ItemName varchar(40) NOT NULL,
	Brand varchar(20) NOT NULL,
	Spec varchar(20) NOT NULL,
	Color varchar(20) NOT NULL,
	ItemSize varchar(10) NOT NULL,
	Irisu int NOT NULL,              -- 入数
	CaseQty int NOT NULL,            -- ケース
	UnitName varchar(6) NOT NULL,
	OrderQty decimal(9, 1) NOT NULL, -- 発注数
	Cost decimal(11, 2) NOT NULL,    -- 原単価
	Price int NOT NULL,              -- 売単価
	CostAmount int NOT NULL,         -- 原価金額
	PriceAmount int NOT NULL,        -- 売価金額
	PRIMARY KEY (SlipNO, LineNO)
)
GO
CREATE PROCEDURE sp_OrderCategoryUpdate AS
-- 未出力の発注を、ベンダーへ直接（0）と、部門の共配先経由（部門CD）に分ける
UPDATE trnOrderHeader SET OrderCategory = 0 WHERE Status = 0;
UPDATE trnOrderHeader SET OrderCategory = DeptCD
	WHERE Status = 0
		AND EXISTS (SELECT * FROM mstTogether t WHERE t.VenderCD = trnOrderHeader.VenderCD AND t.DeptCD = trnOrderHeader.DeptCD);
GO
-- 業務管理の行（一行だけ）
INSERT INTO mstControl (MST_JCA_STATUS, MST_JCA_STATUSUpdateTime) VALUES (0, '2000-01-01 00:00:00')
GO
