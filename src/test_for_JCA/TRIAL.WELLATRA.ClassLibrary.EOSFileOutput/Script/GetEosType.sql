-- 業者の EOS タイプ
SELECT EosType FROM mstEosUser WHERE UserCD = @venderCD AND UserType = @userType
