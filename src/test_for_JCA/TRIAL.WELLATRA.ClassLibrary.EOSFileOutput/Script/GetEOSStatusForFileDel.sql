-- 発注ファイルを受信済み（処理済み）のベンダー
SELECT VenderCD, EOSKBN FROM JCA_EOSStatus WHERE Status = 1
