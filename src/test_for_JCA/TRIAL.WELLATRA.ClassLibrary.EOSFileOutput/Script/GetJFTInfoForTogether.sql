-- 部門の共配先経由で出す未出力の発注：ベンダー、JFT でも送る共配先とその EOS区分、部門
SELECT DISTINCT h.VenderCD AS ベンダーCD, t.TogetherCD AS 共配先CD, v.EOSKBN AS 共配先EOS区分, h.DeptCD AS 部門CD
FROM trnOrderHeader h
	INNER JOIN mstTogether t ON t.VenderCD = h.VenderCD AND t.DeptCD = h.DeptCD
	INNER JOIN mstVender v ON v.VenderCD = t.TogetherCD
WHERE h.Status = 0 AND h.OrderCategory = h.DeptCD AND v.JFTKBN = 1
ORDER BY 共配先CD, ベンダーCD, 部門CD
