-- ベンダーの未出力の発注明細：個別は OrderCategory = 0、共配は --@1 の行が生きて OrderCategory = 部門CD（その部門だけ）
SELECT h.SlipNO AS 伝票NO, h.CompanyCD AS 社CD, h.StoreCD AS 店CD, h.DeptCD AS 部門CD, h.SlipKBN AS 伝票区分,
	h.OrderDate AS 発注日, h.DeliveryDate AS 納品予定日, h.VenderCD AS ベンダーCD, h.Bin AS 便,
	s.CompanyName AS 社名, s.StoreName AS 店名, v.VenderName AS ベンダー名_1, v.Tel AS 電話番号,
	d.LineNO AS 行NO, d.JAN, d.MakerItemNO AS メーカー品番, d.ItemName AS 商品名, d.Brand AS ブランド, d.Spec AS 規格,
	d.Color AS 色, d.ItemSize AS サイズ, d.Irisu AS 入数, d.CaseQty AS ケース, d.UnitName AS 単位名, d.OrderQty AS 発注数,
	d.Cost AS 原単価, d.Price AS 売単価, d.CostAmount AS 原価金額, d.PriceAmount AS 売価金額
FROM trnOrderHeader h
	INNER JOIN trnOrderDetail d ON d.SlipNO = h.SlipNO
	INNER JOIN mstStore s ON s.CompanyCD = h.CompanyCD AND s.StoreCD = h.StoreCD
	INNER JOIN mstVender v ON v.VenderCD = h.VenderCD
WHERE h.Status = 0
	AND h.VenderCD = @VendorCD
	AND h.OrderCategory = 0
--@1	+ @DeptCD
ORDER BY h.SlipNO, d.LineNO
