namespace VALNOTEC.Core.Models
{
    // 声明一个用户的登录实体类
    public class UserLoginMyselfInfo
    {
        #region 以下属性是获取TIM自己的资料（资料关系链） Pro_GetUserProfileList

        // 用户的自己的账号的标识
        public string User_Profile_Identifier { get; set; }
        // 用户的自己的账号的名称
        public string User_Profile_Nick_Name { get; set; }
        // 用户的自己的账号的头像
        public string User_Profile_Face_Url { get; set; }
        // 用户的自己的账号的签名
        public string User_Profile_Self_Signature { get; set; }
        // 用户的自己的账号的地理位置（预留字段，无实际意义）
        public string User_Profile_Location { get; set; }
        #endregion
    }
}
