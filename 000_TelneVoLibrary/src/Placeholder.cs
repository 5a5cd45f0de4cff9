namespace TelneVo.Library { }
