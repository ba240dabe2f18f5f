using System.Collections.Generic;
/// <summary>
/// 存档接口
/// </summary>
public interface Archives
{
    /// <summary>
    /// One static list shared by every implementer; each saver adds itself when it starts.
    /// </summary>
    public static List<Archives> list= new List<Archives>();

    /// <summary>
    /// 保存存档方法
    /// </summary>
    /// <param name="data_SO"></param>
    void Save(ArchivesData_SO data_SO);
    /// <summary>
    /// 加载存档方法
    /// </summary>
    /// <param name="data_SO"></param>
    void Load(ArchivesData_SO data_SO);
}
