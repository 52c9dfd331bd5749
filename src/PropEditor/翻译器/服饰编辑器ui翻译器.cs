/*
 * Registers the property editor's UI text in the game's localizer. 添加语言 feeds fixed keys to 语言添加,
 * which splits each '#'-separated string into eight translations and writes them by reflection
 * into Localizer's private static m_localization dictionary, one entry per language. Keys already
 * present for a language are left untouched, so running 添加语言 a second time adds nothing and only
 * logs warnings.
 */
using Landfall.TABS;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PropEditor.翻译器
{
    internal class 服饰编辑器ui翻译器
    {
        /// <summary>
        /// Must run after Localizer has built its language dictionaries, because 语言添加 stops without
        /// writing when any of the eight languages is missing.
        /// </summary>
        public static void 添加语言()
        {
            语言添加("UI_EXIT_PropEditor", "退出#Exit#終了#Beenden#Quitter#Выход#Salir#Esci");
            语言添加("UI_SAVE_PropEditor", "保存#Save#保存#Speichern#Enregistrer#Сохранить#Guardar#Salva");
            语言添加("UI_PropEditor_BindPos", "绑定位置#Bind Pos#装着位置#Bindepos#Pos. liaison#Поз. привязки#Pos. vinculación#Pos. legame");
            语言添加("UI_PropEditor_PropName", "服饰名称#Prop Name#衣装名#Name#Nom#Название#Nombre#Nome");
            语言添加("UI_PropEditor_CateName", "分类名称#Category#カテゴリ#Kategorie#Catégorie#Категория#Categoría#Categoria");
            语言添加("UI_PropEditor_PropID", "服饰ID#Prop ID#衣装ID#ID#ID#ID#ID#ID");
            语言添加("UI_PropEditor_AddType", "添加类型#Add Type#追加種別#Typ#Type#Тип#Tipo#Tipo");
            语言添加("UI_PropEditor_Scale", "缩放#Scale#拡縮#Skalierung#Échelle#Масштаб#Escala#Scala");
            语言添加("UI_PropEditor_Position", "位置#Position#位置#Position#Position#Позиция#Posición#Posizione");
            语言添加("UI_PropEditor_Rotation", "旋转#Rotation#回転#Rotation#Rotation#Вращение#Rotación#Rotazione");
            语言添加("UI_PropEditor_DefaultGeo", "默认几何体#Default#デフォルト#Standard#Défaut#По умолч.#Por defecto#Predef.");
            语言添加("UI_PropEditor_CustomModel", "自定义模型#Custom#カスタム#Benutzerdef.#Personnal.#Пользов.#Personalizada#Personalizz.");
            语言添加("UI_PropEditor_SaveSuccess", "保存成功#Saved#保存完了#Gespeichert#Sauvegardé#Сохранено#Guardado#Salvato");
            语言添加("UI_LOAD_PropEditor", "载入#Load#読み込み#Laden#Charger#Загрузка#Cargar#Carica");
            语言添加("UI_ADD_PROPTYPE_PropEditor", "添加服饰类型#Add Prop Type#衣装タイプ追加#Typ hinzufügen#Ajouter type#Добавить тип#Añadir tipo#Aggiungi tipo");
            语言添加("UI_COPY_CHANGE_PropEditor", "复制变化数据#Copy Change Data#変化データコピー#Änderungsdaten kopieren#Copier données change#Копировать данные изменения#Copiar datos cambio#Copia dati modifica");
            语言添加("UI_PASTE_CHANGE_PropEditor", "粘贴变化数据#Paste Change Data#変化データ貼り付け#Änderungsdaten einfügen#Coller données change#Вставить данные изменения#Pegar datos cambio#Incolla dati modifica");
            语言添加("UI_COPY_CORE_PropEditor", "复制核心数据#Copy Core Data#核心データコピー#Kerndaten kopieren#Copier données noyau#Копировать основные данные#Copiar datos núcleo#Copia dati nucleo");
        }

        /// <summary>
        /// 添加本地化翻译（使用#分隔8种语言）
        /// </summary>
        /// <param name="key">本地化键，如"UI_EXIT_PropEditor"</param>
        /// <param name="trans">翻译字符串，8种语言用#分隔，顺序：中文#英文#日文#德文#法文#俄文#西班牙文#意大利文</param>
        public static void 语言添加(string key, string trans)
        {
            // 检查参数
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogError("翻译键不能为空！");
                return;
            }
            if (string.IsNullOrEmpty(trans))
            {
                Debug.LogError("翻译内容不能为空！");
                return;
            }

            // 用#分割翻译字符串
            string[] transArray = trans.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            
            // 检查数组长度是否正确（应为8种语言）
            if (transArray.Length != 8)
            {
                Debug.LogError($"翻译格式错误：需要8种语言，但只提供了{transArray.Length}种。格式应为：中文#英文#日文#德文#法文#俄文#西班牙文#意大利文");
                return;
            }

            // 检查每种翻译是否为空
            for (int i = 0; i < transArray.Length; i++)
            {
                // Only whitespace-only pieces can reach this check, since empty ones were already
                // removed by the split.
                if (string.IsNullOrWhiteSpace(transArray[i]))
                {
                    string[] languageNames = { "中文", "英文", "日文", "德文", "法文", "俄文", "西班牙文", "意大利文" };
                    Debug.LogError($"第{i}个位置({languageNames[i]})的翻译内容为空！");
                    return;
                }
            }

            try
            {
                // 语言映射
                Dictionary<int, Localizer.Language> languageMap = new Dictionary<int, Localizer.Language>
                {
                    { 0, Localizer.Language.Chinese },    // 中文
                    { 1, Localizer.Language.English },    // 英文
                    { 2, Localizer.Language.Japanese },   // 日文
                    { 3, Localizer.Language.German },     // 德文
                    { 4, Localizer.Language.French },     // 法文
                    { 5, Localizer.Language.Russian },    // 俄文
                    { 6, Localizer.Language.Spanish },    // 西班牙文
                    { 7, Localizer.Language.Italian }     // 意大利文
                };

                // 获取Localizer类的私有静态字段m_localization
                FieldInfo localizationField = typeof(Localizer).GetField("m_localization", 
                    BindingFlags.NonPublic | BindingFlags.Static);
                
                // A null lookup means there is no static non-public field by that name, and
                // nothing is added.
                if (localizationField == null)
                {
                    Debug.LogError("无法访问Localizer的m_localization字段！");
                    return;
                }

                // 获取字典
                var localizationDict = localizationField.GetValue(null) as 
                    Dictionary<Localizer.Language, Dictionary<string, string>>;
                
                // The as-cast gives null both when the field holds null and when its type is
                // different.
                if (localizationDict == null)
                {
                    Debug.LogError("本地化字典为空或类型不匹配！");
                    return;
                }

                // 确保所有语言字典都存在
                foreach (var language in languageMap.Values)
                {
                    if (!localizationDict.ContainsKey(language))
                    {
                        Debug.LogError($"本地化字典中缺少语言：{language}");
                        return;
                    }
                }

                // 添加键值对
                int addedCount = 0;
                // Index i ties transArray[i] to languageMap[i], e.g. index 1 stores the second
                // piece under English.
                for (int i = 0; i < languageMap.Count; i++)
                {
                    var language = languageMap[i];
                    // Existing keys are not overwritten. Each language is decided on its own, so a
                    // key present in only some languages is still added to the rest.
                    if (!localizationDict[language].ContainsKey(key))
                    {
                        localizationDict[language].Add(key, transArray[i]);
                        addedCount++;
                    }
                    else
                    {
                        Debug.LogWarning($"语言{language}中已存在键'{key}'，跳过添加");
                    }
                }

                // 保存修改后的字典
                localizationField.SetValue(null, localizationDict);

                if (addedCount > 0)
                {
                    Debug.Log($"成功为{addedCount}种语言添加了翻译键：{key}");
                }
                else
                {
                    Debug.Log($"所有语言中都已存在键'{key}'，未添加任何新翻译");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"添加翻译时发生错误：{e.Message}\n{e.StackTrace}");
            }
        }
    }
}
