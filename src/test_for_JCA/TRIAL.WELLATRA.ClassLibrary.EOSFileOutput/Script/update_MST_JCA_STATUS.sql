-- 業務管理のステータスが「送信済み」（1）でなければ「送信済み」にする
UPDATE mstControl SET MST_JCA_STATUS = 1, MST_JCA_STATUSUpdateTime = GETDATE() WHERE MST_JCA_STATUS <> 1
