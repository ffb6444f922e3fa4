-- 伝票の発注種別
SELECT OrderType FROM trnOrderHeader WHERE SlipNO = @SlipNO
