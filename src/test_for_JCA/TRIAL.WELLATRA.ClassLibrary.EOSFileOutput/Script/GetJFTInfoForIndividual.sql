-- JFT でも送るベンダーへ直接出す未出力の発注があるベンダーと EOS区分
SELECT DISTINCT h.VenderCD AS ベンダーCD, v.EOSKBN AS EOS区分
FROM trnOrderHeader h
	INNER JOIN mstVender v ON v.VenderCD = h.VenderCD
WHERE h.Status = 0 AND h.OrderCategory = 0 AND v.JFTKBN = 1
ORDER BY ベンダーCD
