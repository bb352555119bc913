/*
 * Holds the in-app help content as an observable list of collapsible sections and opens or closes
 * them one at a time. The constructor fills Items once with twelve entries, each with a title, a
 * formatted body and IsVisible set to false, so every section starts closed. A caller passes the
 * tapped entry to ShoworHiddenItems. That method uses the remembered _oldItem to decide whether to
 * flip the tapped entry or to close the previous one and open the new one. Each change goes
 * through UpDateItems, which removes the entry from Items and puts it back at the same position so
 * that anything watching the collection is notified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    /// <summary>
    /// Keeps the list of help sections and the accordion state over them. The only shared state is
    /// Items and _oldItem, and both are read and written by ShoworHiddenItems and UpDateItems.
    /// Because the constructor starts every section hidden and each call opens at most one section
    /// while closing the previous one, at most one section is visible at a time. This holds as long
    /// as IsVisible is changed only through ShoworHiddenItems.
    /// </summary>
    public class MainListView
    {
        /// <summary>
        /// The entry most recently passed to ShoworHiddenItems, and the only one that can currently
        /// be open. It is null until the first call. It is never cleared when that entry is closed
        /// by a second tap, so it can point to a hidden entry. It must stay inside Items, because
        /// UpDateItems looks it up there when a different entry is tapped next.
        /// </summary>
        Item _oldItem;
        /// <summary>
        /// The sections in display order. ShoworHiddenItems and UpDateItems work on whatever
        /// collection this property refers to when they run. Because the setter is public,
        /// assigning a new collection leaves _oldItem pointing at an entry that may not be in it. A
        /// later tap on another entry would then make UpDateItems get index -1 from IndexOf, and
        /// Insert would throw ArgumentOutOfRangeException.
        /// </summary>
        public ObservableCollection<Item> Items { get; set; }
        /// <summary>
        /// Builds every section in memory in one pass, with no I/O. The collection is ready to use
        /// as soon as the object is constructed, and _oldItem is left null.
        /// </summary>
        public MainListView()
        {
            // The order of the initializers is the order the sections appear in. UpDateItems keeps
            // an entry's position by reinserting it at the index it held, so reordering here only
            // changes display order, not behaviour. Each entry sets IsVisible to false. This
            // closed start is what lets ShoworHiddenItems keep at most one section open, because
            // it only closes the one it remembers.
            Items = new ObservableCollection<Item>
            {
                new Item
                {
                    // Every entry follows the same pattern: a plain Title, IsVisible false, and a
                    // FormattedString body. The body's Spans collection initializer adds spans in
                    // reading order. Heading spans are bold, underlined and blue. Some
                    // sub-headings also set FontSize 12 and a yellow background. Body spans carry
                    // only Text. Line breaks come from "\n" inside the text, so a heading ending
                    // in "\n" puts its body on the next line. Labels that end in ": " without "\n"
                    // let the following body span continue on the same line.
                    Title = "مقدمة",
                    IsVisible= false ,
                    text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "المحاسب الذكي الإصدار 3 أندرويد و 1.0.10 أي فون :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,} ,
                                new Span { Text = " سهولة وأمان لإدارة حساباتك حيث يمكنك :  \n1- متابعة المبالغ الدائنة والمدينة .\n"
                                                       + "2- توفير التقارير التجميعية خلال فترة محددة. \n"
                                                       + "3- التحويل بين الحسابات. \n"
                                                       + "4- تذكير بتاريخ الإستحقاق لأي مبلغ. \n"
                                                       + "5- .تفعيل الصندوق لإدارة الدخل والخرج النقدي \n"
                                                       + "6- التصنيف على مستوى الحساب والحركة والعملة.\n"
                                                       + "7- مشاركة الحسابات عبر الرسائل القصيرة والبريد الإلكتروني ومواقع التواصل الإجتماعي. \n"
                                                       + "8- تأمين وإسترجاع قاعدة البيانات.\n"
                                },
                                 new Span{Text="الهدف من التطبيق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                  new Span {Text = "1.  إدارة المصروفات والنفقات الشخصية والأسرية.\n"
                                                       + "2.  إدارة الحسابات والديون الشخصية.\n"
                                                       + "3.  إدارة التعاملات التجارية.\n"
                                },
                                new Span{Text="المستهدفون :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                  new Span {Text = "1.	أمناء الصناديق.\n"
                                                       + "2.  وكلاء المغتربين.\n"
                                                       + "3.  مندوبي الشركات والموزعين.\n"
                                                       + "4.  المقاولين وأصحاب المشاريع التجارية.\n"
                                                       + "5.  أصحاب المهن والمحلات التجارية.\n"
                                                       + "6.  جميع الأفراد بمختلف مستوياتهم وأعمالهم.\n"
                                       },
                            }
                    }
                },
                new Item
                {
                    Title = "سياسة الخصوصية",
                    text=new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "يقتصر طلب سماحية الوصول الى ذاكرة التخزين بغرض إدارة قاعدة بيانات النظام من عمل نسخة إحتياطية وعملية الإسترجاع \n"
                                                       +"وحرصنا إلى عدم طلب أي صلاحية تنتهك الخصوصية ."
                                }

                            }
                        }
                    ,IsVisible= false ,
                },
                 new Item
                {
                    Title = "تسجيل الدخول ",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{Text="تسجيل الدخول لأول مرة :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                 new Span {Text = "عند تسجيلك الدخول لأول مرة سيتطلب منك إدخال البيانات التالية:\n"
                                                       + "-   الايميل الشخصي (عند نسيان كلمة السر سيقوم التطبيق بإرسال كلمة السر الحالية إليه)\n"
                                                       + "-   كتابة كلمة سر جديدة.\n"
                                                       + "-   إعادة كلمة السر مرة أخرى للتأكيد.\n"
                                },  new Span{Text="تسجيل الدخول :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                 new Span {Text = "كغيره من التطبيقات والبرامج يحتوي تطبيق Smart Accountant على كلمة سر أمان يتم فتحه بعد إدخالها بشكل صحيح. \n"

                                }, new Span{Text="تغيير كلمة السر :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                 new Span {Text = "يتم تغيير كلمة السر من شاشة الدخول الأساسية عبر الضغط على زر \"تغيير كلمة السر\" وستفتح شاشة يتم ادخال كلمة السر السابقة ثم ادخال كلمة السر الجديدة ثم تأكيد كلمة السر الجديدة.\n"

                                }, new Span{Text="نسيت كلمة السر :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                 new Span {Text = "في حال نسيانك لكلمة السرقوم بالضغط على زر \"نسيت كلمة السر\" من شاشة الدخول الأساسية وسيقوم التطبيق بإرسال كلمة السر الحالية إلى ايميلك المسجل في التطبيق."

                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                 new Item
                {
                    Title = "الإعدادات",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "من قائمة الضبط الموجودة أعلى يمين الشاشة الرئيسية يمكن للمستخدم ضبط بعض خصائص التطبيق ومنها:\n"
                                                       + "-   تغيير الايميل المستخدم لإرسال كلمة السر الحالية عند نسيانها.\n"
                                                       + "-   تفعيل وإيقاف الصندوق.\n"
                                                       + "-   إضافة وتعديل العملات.\n"
                                                       + "-   إضافة وتعديل تصنيف الحركات وتحديد التصنيف الإفتراضي للحركات.\n"
                                                       + "-   إضافة وتعديل تصنيف الحسابات وتحديد الحساب الإفتراضي.\n"
                                },
                                new Span {Text = "	تفعيل/ إيقاف الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                new Span {Text = "يتمتع تطبيق Smart Accountant  بالمرونة وسهولة تكييفه لتلبية احتياجات المستخدمين المتنوعة حيث يحتوي التطبيق على صندوق لإدارة الميزانية ويمكن للمستخدمين تفعيل/ايقاف الصندوق في أي وقت و بحسب الحاجة بدون الاخلال بميزان الحركات أو التقارير أو ارصدة العملاء او ضياع للحركات.\n"
                                }, new Span {Text = "	إضافة عملة :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                  new Span {Text = "العملة الرئيسية للتطبيق هي الدولار وتكون مضافة تلقائياً ويمكن للمستخدم إضافة أو تعديل العملات التي يريد التعامل بها من خلال هذه الشاشة وذلك بإضافة رمز العملة باللغة الانجليزية المكون من 3 أحرف (USD, YER ...) ثم اسم العملة (دولار أمريكي, ريال يمني ...). \n"
                                }, new Span {Text = "	تصنيف الحركات :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                    new Span {Text = "تصنيف الحركات أحد مميزات التطبيق الرئيسية حيث بإمكان المستخدم تقسم الحركات إلى عدة تصنيفات بحسب تعاملاته وذلك لمعرفة نوع البند أو التصنيف الذي يستهلك نفقاته ومصروفاته أكثر سواء كان ديون أو مصروفات شخصية أو عائلية أو دراسية أو تعاملات تجارية أو غيرها واستخراج التقارير حسب التصنيفات التي سيتم إدخالها من هذه الشاشة. يتم تصنيف الحركة عند إدخالها أو عند تعديل الحركات المدخلة سابقاً.\n"
                                                     + "توجد بعض التصنيفات تم إضافتها تلقائيًا يمكن للمستخدم تعديل اسمائها وإضافة تصنيفات جديدة حسب رغبته.\n"
                                                     + "يتم تحديد التصنيف الافتراضي للحركات لتسهيل وتسريع ادخال الحركات مع إمكانية تعديله في أي وقت. \n"
                                }, new Span {Text = "	تصنيف الحسابات :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                 new Span {Text = "يمكن للمستخدم تصنيف وتقسيم الحسابات إلى عدة فئات بحسب الأشخاص ونوعية التعامل معهم (عملاء، موردون، الاصدقاء، الاقارب، الموظفين، ... وغيرها) عند فتح حساباتهم وذلك لسهولة حصرهم ومعرفة أرصدتهم واستخراج التقارير الخاصة بكل فئة على حده أو جميعها. وتوجد في التطبيق تصنيفات تم إضافتها كمثال ويمكن للمستخدم تعديل اسمائها وإضافة تصنيفات جديدة.\n"
                                                       + "يتم تحديد التصنيف الإفتراضي والذي سيكون هو التصنيف الأساسي للحسابات التي لم يتم تحديد تصنيف لها، وستظهر قائمة الحسابات الموجودة في هذا التصنيف أولاً عند اضافة أي عملية جديدة، كما يمكن تعدل التصنيف الإفتراضي في أي قت."
                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                  new Item
                {
                    Title = "الصندوق",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "تفعيل/ إيقاف الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                new Span {Text = "يتمتع تطبيق Smart Accountant  بالمرونة وسهولة تكييفه لتلبية احتياجات المستخدمين المتنوعة حيث يحتوي التطبيق على صندوق ويمكن للمستخدمين تفعيل/ايقاف الصندوق في أي وقت و بحسب الحاجة بدون الاخلال بميزان الحركات أو التقارير أو ارصدة العملاء او ضياع للحركات.\n"
                                }, new Span {Text = "تفعيل الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12  },
                                  new Span {Text = "يمكن الاستفادة من هذه الخاصية بتخصيص الصندوق لمشروع تجاري له ميزانية مخصصة أو لإدارة الدخل والخرج الخاص بك أو غيرها (بغرض إدارة الميزانية) ، حيث يلزم تغذية رصيد الصندوق بمبلغ الميزانية (في حال خصص لمشروع)أو بالدخل النقدي (مرتب أو غيره) من خلال الضغط على زر (تغذية الصندوق) من شاشة (عملية جديدة) وسيتم احتساب مبلغ التغذية من حساب \"رأس المال\".\n"
                                }, new Span {Text = "مميزات تفعيل الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                    new Span {Text = "-	ضبط المصروفات والايرادات برصيد الصندوق وعدم السماح بتجاوز أو كشف رصيد الصندوق.\n"
                                                       + "-   سهولة مراقبة الميزانية ومعرفة الرصيد المتبقي.\n"
                                                       + "-   تقسيم الحركات إلى آجل ونقدًا بحسب نوعية الحركة. \n"
                                },
                                 new Span {Text = "إيقاف الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12  },
                                 new Span {Text = "في حال يرغب المستخدم تسجيل أي ديون أو مصروفات أخرى لا يريدها ان تدخل في حساب الصندوق أو تؤثر على رصيده فعليه ايقاف الصندوق متى ما أراد ذلك. \n"
                                },
                                   new Span {Text = "مميزات إيقاف الصندوق :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                    new Span {Text = "-	سهولة وسرعة تسجيل الحركات.\n"
                                                       + "-   لا حاجة لتغذية الصندوق ومراقبة رصيده.\n"
                                                       + "-   العمل بدون سقف محدد ومعاملة جميع الحسابات والمبالغ أنها من ميزانية واحدة للمستخدم. \n"
                                },
                            }
                        }
                        ,IsVisible= false ,
                },
                  new Item
                {
                    Title = "إضافة حساب",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "من خلال الشاشة الرئيسية يتم فتح حسابات العملاء والأشخاص الذين سيتعامل مهم مستخدم التطبيق وتحتوي هذه الشاشة على بيانات العميل الأساسية وهي الاسم ورقم التلفون وتاريخ فتح الحساب والعنوان وتصنيف الحساب بناء على التصنيفات الموجودة من قبل والتي تم إدخالها من قائمة الاعدادات.\n"
                                                       + "يمكن فتح عدد لا محدود من حسابات العملاء في النسخة المجانية لتطبيق Smart Accountant ، غيرأن عدد العمليات المسموح بها 100 عملية.\n"
                                                       + "ويتم تعديل بيانات صاحب الحساب أو تغيير تصنيفه أو حذفه نهائياً من خلال شاشة (عمليات جديدة) ثم الضغط على إسم العميل."
                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                    new Item
                {
                    Title = "عملية جديدة",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "وهي الشاشة الأساسية التي يتم من خلالها تنفيذ معظم العمليات المتاحة في التطبيق وهي كالتالي:\n"
                                                       + "-   عرض اسماء العملاء وأرقامهم موزعة بحسب التصنيف وتظهر في الوجهة الحسابات الموجودة في التصنيف الافتراضي للحسابات ويمكن التنقل بين التصنيفات بواسطة الاسهم المتقابلة أو بالبحث باسم العميل مباشرة.\n"
                                                       + "-   تحديد العملة.\n"
                                                       + "-   تغذية الصندوق ومعرفة رصيده الحالي – في حال تم اختيار تفعيل الصندوق بحسب العملة المحددة.\n"
                                                       + "-   اختيار اسم العميل.\n"
                                                       + "-   عرض بيانات العميل ورصيده الحالي والعمليات التي تمت على حسابه مرتبة بحسب  تاريخ ووقت ادخال الحركة.\n"
                                                       + "-   زر الاتصال للتواصل مع صاحب الحساب.\n"
                                                       + "-   مشاركة رصيد صاحب الحساب برسالة نصية SMS أو واتس أب.\n"
                                                       + "-   تصدير كشف الحساب إلى ملف PDF وحفظه في الجهاز أو مشاركته مع صاحب الحساب أو غيره باستخدام جميع وسائل المشاركة في جهاز تلفون المستخدم.\n"
                                                       + "-   تعديل بيانات العميل أو تصنيف الحساب.\n"
                                                       + "-   تعديل بيانات الحركة أو تصنيفها أوحذفها.\n"
                                                       + "-   حذف حساب العميل كامل – مع مراعاة تسوية رصيد العميل وتصفيره وبجميع العملات سواء كان رصيد العميل لـه أو عليه – مع العلم بأنه لن يتم الغاء أطراف الحركات الأخرى التي تمت على هذا الحساب من حساب الصندوق أو حسابات العملاء الآخرين ولن يتأثر رصيد أي حساب بهذا الاجراء كونه لا يتم الا بعد تصفية جميع التزاماته . \n"

                                },
                                  new Span { Text="-	العمليات المتاحة من خلال شاشة حساب العميل :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.FromHex("BE4B47")},
                                     new Span { Text="-	التحويل إلى حساب عميل آخر :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue},
                                     new Span { Text= "بنفس العملة مع مراعاة وجود رصيد في حساب العميل المحول منه بالمبلغ المراد  تحويله أو أكثر ولن يتأثر رصيد الصندوق من هذه الحركة.\n"},


                                      new Span { Text="-	إضافة عملية جديدة :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue},
                                      new Span { Text="في حال إيقاف الصندوق ",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize=12,
                                    TextColor=Color.Green},
                                      new Span {Text= "فإن جميع العمليات سواء إضافة أو خصم ستظهر في حساب العميل فقط أعلى الكشف\n – ترتيب الحركات بحسب تاريخ وقت الادخال وليس تاريخ الحركة – وستؤثر في رصيد العميل فقط سواء إضافة أو خصم.\n"}
                                      ,  new Span { Text="وفي حال تفعيل الصندوق ",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize=12,
                                    TextColor=Color.Green},
                                      new Span {Text= "تنقسم الحركات أو العمليات إلى قسمين:\n"}
                                                 ,   new Span { Text="-	نقـدًا:   ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12},
                                      new Span {Text= "جميع العمليات (نقـدًا) سواء إضافة أو خصم ستتم عبر الصندوق ولن يسمح التطبيق بكشف أو تجاوز رصيد الصندوق وستظهر الحركة في حساب العميل أعلى الكشف – ترتيب الحركات بحسب تاريخ وقت الادخال وليس تاريخ الحركة – وتؤثر في رصيد العميل والصندوق سواء إضافة أو خصم.\n"},

                                       new Span { Text="-آجـل:   ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12},
                                      new Span {Text= "جميع العمليات (آجل) سواء إضافة أو خصم ستظهر في حساب العميل فقط أعلى الكشف – ترتيب الحركات بحسب تاريخ وقت الادخال وليس تاريخ الحركة – وستؤثر في رصيد العميل سواء إضافة أو خصم ولن يتأثر بها الصندوق أو تظهر في كشف حسابه.\n"},
                                      new Span { Text="*	تصنيف الحركة: ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                      new Span {Text= "يتم بناء على التصنيفات المدخلة سابقاً من قائمة الاعدادات.\n"},
                                      new Span { Text="*	آلة حاسبة: ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                      new Span {Text= " لسرعة تجميع المبلغ.\n"},
                                      new Span { Text="*	الكاميرا: ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                      new Span {Text= "لتوثيق أي فاتورة أو سند خارجي أو استلام له علاقة بهذه العميلة.\n"},
                                      new Span { Text="*	التنبيه: ",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                      new Span {Text= "لمتابعة الحركة في وقت لاحق بالضغط على ايقونة التقويم وتحديد تاريخ التنبيه وسيقوم النظام بعرض اشعار تذكير للمتابعة في التاريخ الذي سيتم  تحديده ويظهر التنبيه مرة واحدة بحسب الوقت المحدد من شاشة \"التنبيهات\" حتى وان كان التطبيق غير مفتوح.\n"},
                                       new Span { Text="*	لمشاركة أو حذف أوتعديل الحركة أو أي بيانات متصلة بها .",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=12,BackgroundColor=Color.Yellow},
                                      new Span {Text= "قم بالضغط على الحركة مرة واحدة وتنفيذ الاجراء المطلوب"},
                            }
                        }
                        ,IsVisible= false ,
                },
                 new Item
                {
                    Title = "التنبيهات",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span { Text = "ميزة التنبيه في تطبيق Smart Accountant تسهل للمستخدم متابعة ديونه وتذكره بتاريخ استحقاقها وذلك بمرونة وسهولة عالية حيث تتيح هذه الشاشة للمستخدم عرض وادارة تنبيهات الحركات وتواريخ استحقاقها مع إمكانية حذفها أو تأجيلها إلى وقت آخر.\n"
                                                       + "يتم ضبط وقت التنبيه بحسب إرادة المستخدم وذلك بالضغط على أيقونة التقويم أعلى يمين الشاشة وسيتم تفعيل حقل الساعة ثم يختار الوقت المطلوب مع مراعات أن تكون صيغة الوقت بصيغة 24 ساعة وسيقوم النظام بإشعار المستخدم في هذا الوقت لمرة واحدة بالتنبيهات المطلوبة حتى وإن كان التطبيق غير مفتوح في ذلك الوقت.\n"
                                                       + "أولاً يتم عرض التنبيهات المستحقة في تاريخ اليوم وما بعده في تبويب \"القائمة\".\n"
                                                       + "التنبيهات القديمة يمكن استعراضها بالضغط على كلمة \"السابقة\" مع إمكانية تقديم تاريخ استحقاقها أو حذفها."

                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                 new Item
                {
                    Title = "التقارير",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "يقدم التطبيق مجموعة من التقارير المتنوعة – تفصيلية ، الإجمالية – مع مرونة في التعديل وسرعة في الاستجابة بحسب تصنيفات الحسابات والحركات ولجميع العملات المضافة في التطبيق لكافة العملاء أو لعميل واحد بما يلبي احتياج المستخدم ويسهل الوصول للبيانات المطلوبة وذلك كالتالي:\n"
                                },
                                 new Span { Text ="*	التقارير التفصيلية:",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue},
                                      new Span {Text = "وذلك لمعرفة الحركات التي تمت خلال فترة محددة لحساب معين أو لجميع الحسابات بحسب تصنيفات الحسابات والحركات وذلك كالتالي:\n"
                                                       + "-   يتم تحديد تصنيف الحسابات أو الكل.\n"
                                                       + "-   يتم اختيار تصنيف الحركات أو الكل.\n"
                                                       + "-   يتم اختيار العملة.\n"
                                                       + "-   يتم تحديد فترة البحث من – إلى.\n"
                                                       + "-   ثم يتم ادخال اسم الحساب المراد البحث عنه أو سيتم الحركات لجميع العملاء في الفترة المحددة بحسب التصنيفات المحددة.\n"
                                                       + "-   الرصيد الافتتاحي للفترة ما قبل البحث.\n"
                                                       + "-   الاجمالي لفترة البحث المحددة.\n"
                                                       + "-   يظهر الرصيد الحالي أسفل الشاشة للخيارات المحددة حتى اللحظة وليس للفترة المحددة للبحث فقط للمقارنة.\n"
                                                       + "-   لمشاركة حركة واحدة يتم النقر عليها مرة واحدة.\n"
                                                       + "-   لمشاركة التقرير كاملة يتم تحويله إلى ملف PDF بالضغط على الزر المخصص أسف الشاشة ثم مشاركته بجميع الوسائل المتاحة في التلفون.\n"
                                },
                                  new Span { Text ="*	التقارير الاجمالية:",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue},
                                      new Span {Text = "يعرض هذا التقرير أرصدة الحسابات حتى تاريخ اليوم لجميع الحسابات بحسب \"تصنيف الحسابات\" أو \"الكل\" وبالعملة المحددة أو بالبحث عن حساب عميل معين مما يسهل للمستخدم معرفة موقف وأرصدة العملاء الذين يتعامل معهم ومعرفة الديون التي له أو عليه بكل سهولة ويسر، ويعرض التقرير الرصيد الحالي للمستخدم سواء له أو عليه ويمكن حفظ التقرير بصيغة PDF ومشاركته.\n"
                                                     + "عند الدخول تظهر أولاً أرصدة العملاء الذين هم ضمن قائمة التصنيف الافتراضية في التطبيق ثم يتم التنقل بالأسهم المتقابلة في أعلى يمين الشاشة أو بالبحث عن اسم عميل معين."
                                }

                            }
                        }
                        ,IsVisible= false ,
                },
                   new Item
                {
                    Title = "إغلاق الرصيد",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "يمكنك إغلاق الرصيد لحسابٍ ما من خلال الدخول إليه والضغط  على أيقونة القفل الموجودة بجانبه. حيث ستؤدي هذه العملية الى إلغا جميع سجلات وتفاصيل المبالغ لهذا الحساب وتجميعها في سجل واحد يحوي الرصيد الإجمالي لتلك العمليات..ولذلك يفضل القيام بتأمين البيانات قبل القيام بهذا الإجراء أوحفظ نسخة ك PDF للرجوع اليها حال تطلب الأمر ذلك. "
                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                      new Item
                {
                    Title = "تأمين البيانات وإستعادتها",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                    new Span{Text="تأمين البيانات :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                    new Span {Text = "يقوم التطبيق بتأمين البيانات تلقائياً بشكل يومي في الساعة 23 تحت اسم ملف DailyBck.db3 في جهاز التلفون في المجلد الخاص بالتطبيق وبإمكان المستخدم تأمين بياناته بشكل يدوي في أي وقت يريد وستكون باسم مختلف عن اسم البيانات التي تم تأمينها تلقائياً من قبل التطبيق.\n"
                                                       + "كما يمكن من خلال هذه الأيقونة مشاركة البيانات وإرسالها عبر جميع الوسائل المتاحة في تلفون العميل بعد التأمين مباشرة، كأن يتم إرسال نسخة إلى Google Drive إذا أراد المستخدم تأمين بياناته في حسابه لدى Google أو إلى جهاز أخر عند تغيير المستخدم لتلفونه.\n"
                                },   new Span{Text="استعادة البيانات :\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,},
                                    new Span {Text = "من هذه الأيقونة يمكن للمستخدم استعادة أي نسخة من النسخ السابقة الموجودة في جهاز التلفون وذلك في حال فقدان أي البيانات أو تغيير الهاتف أو إذا أراد العودة لأني نقطة زمنية أو استرجاع أي نسخة قام بمشاركتها من سابق وييتم ذلك بوضع النسخة المراد استرجاعها في جهاز التلفون في المجلد  Backup  المتواجد في الذاكرة الداخلية داخل المجلد SmartAcc وعند الضغط على هذه الأيقونة ستظهر جميع البيانات الموجودة في هذا المجلد وعلى المستخدم اختيار النسخة التي يريد استرجاعها مع الحذر والتنبه إلى أن أي عمليات تمت بعد النسخة التي تم استرجاعها لن تكون موجدة ضمن بيانات التطبيق الحالية."
                                }
                            }
                        }
                        ,IsVisible= false ,
                },
                       new Item
                {
                    Title = "التواصل والدعم الفني",
                     text = new FormattedString
                        {
                            Spans =
                            {
                                new Span { Text ="جوال/واتس:\n",
                                    FontAttributes = FontAttributes.Bold,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor=Color.Blue,FontSize=15},
                                      new Span {Text = "+10000000001\n+10000000002\n"
                                                       + "\nEmail : support@mail.example\n\n"
                                                       + " سعداء بمقترحاتكم ...شاكرين إستخدامكم لنظام\n"
                                                       + " Smart Accountant ."
                                }
                            }
                        }
                        ,IsVisible= false ,
                }

            };
        }

        /// <summary>
        /// Handles a tap on a section so that it acts as an accordion. Tapping the remembered entry
        /// again flips its visibility. Tapping any other entry closes the remembered one and opens
        /// the new one. Example, starting with A and B closed and _oldItem null: tap A opens A; tap
        /// A again closes A; tap A a third time opens it again. If B is then tapped, A is closed
        /// and B is opened, and _oldItem becomes B. Item must not be null, or reading
        /// Item.IsVisible throws NullReferenceException.
        /// </summary>
        public void ShoworHiddenItems(Item Item)
        {
            // Decides between flipping the same section and switching to another one. The
            // comparison uses == on Item, which is reference equality unless Item defines its own
            // operator. On the very first call _oldItem is null, so a non-null Item always takes
            // the else branch. If Item were null as well, both sides would match and the next line
            // would throw.
            if (_oldItem == Item)
            {
                // Flipping, rather than forcing true, lets a second tap collapse a section that is
                // already open. A third tap opens it again. _oldItem stays the same entry, so
                // these taps keep alternating.
                Item.IsVisible = !Item.IsVisible;
                // Changing IsVisible alone does not raise any event on the ObservableCollection,
                // which reports only adds, removes, moves and replacements. Running the entry
                // through UpDateItems produces a Remove and an Add notification, so a view showing
                // Items gets the updated entry.
                UpDateItems(Item);
            }
            else
            {
                // The null check covers the first call, when nothing has been opened yet. It also
                // skips the close step, so that the only work is to open the tapped entry.
                if (_oldItem != null)
                {
                    // Forced to false rather than flipped, so the previous entry ends up closed
                    // whatever its state was. Example: open A, tap A again to close it, then tap
                    // B. A is already hidden, but it is set to false and refreshed again, which
                    // does no harm. This step is what keeps at most one section open.
                    _oldItem.IsVisible = false;
                    // The previous entry is refreshed before the new one, so the collection
                    // reports the closed section first. Each call removes and reinserts a single
                    // entry at its own index. Because of that, the two refreshes do not move each
                    // other's positions.
                    UpDateItems(_oldItem);
                }

                // A section tapped for the first time, or after another one, is always opened,
                // never flipped. The new entry is therefore shown whatever state it was left in.
                Item.IsVisible = true;
                // Sends Remove and Add notifications for the newly opened entry so that its
                // expanded state reaches anything watching Items. The entry must already be in
                // Items, or the index lookup inside UpDateItems returns -1.
                UpDateItems(Item);
            }
            // Recorded after both branches, so the next call compares against the entry just
            // handled. This includes the case where that entry was just closed by a repeated tap.
            // In that case the next tap on it flips it open again, instead of going through the
            // close-previous path.
            _oldItem = Item;
        }

        /// <summary>
        /// Makes the collection report a change to one entry without moving it. It finds the
        /// entry's index, removes it and inserts the same instance back at that index. The order of
        /// the other entries stays the same. For example, an entry at index 3 in a list of twelve
        /// is removed, leaving eleven, and then goes back to index 3, giving twelve again. The
        /// entry must be present in Items, otherwise IndexOf gives -1 and Insert throws.
        /// </summary>
        private void UpDateItems(Item Item)
        {
            // The index must be read before the removal, because afterwards the entry is no longer
            // in the list. IndexOf compares entries with Equals and returns the first match.
            // Remove also deletes the first match, so both refer to the same position, even if
            // equal entries appeared more than once.
            var index = Items.IndexOf(Item);
            // Raises a Remove notification for the entry and shifts every later entry down by one.
            // The index saved above is still valid for the insert, since removing the entry at
            // that position does not change where it should go back in.
            Items.Remove(Item);
            // Puts the same instance back where it was, which raises an Add notification. After
            // the Remove and Add pair, a view showing Items rebuilds that one row and reads its
            // current IsVisible and other properties.
            Items.Insert(index, Item);
        }
    }
}
