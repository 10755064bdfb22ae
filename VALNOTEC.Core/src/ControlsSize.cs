using System.ComponentModel;

namespace VALNOTEC
{
    //生成画中画尺寸类型
    public enum ControlsSize
    {
        //默认4:3显示
        [Description("4:3")]
        FOURTOTHREE,
        //16:9尺寸
        [Description("16:9")]
        SIXTEENTONINE,
        //自定义尺寸
        [Description("自定义")]
        CUSTOMSIZE
    }
}
