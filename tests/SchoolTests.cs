/*
 * Tests the school master pages, student registration, paper assignment and the student's online
 * exam, using a Site client that calls page methods by name. SaveAsync and SchoolAsync build a
 * class, two sections, two subjects and a paper set per test. Each test passes its own code, so
 * the shared database never holds colliding codes. RegisterAsync adds a student and reads its id
 * back from the autocomplete text. The exam test sets up data in an admin session, then signs in
 * as the student on a fresh Site through form postbacks. The server session carries the exam from
 * the selection page through the instruction and live pages to the submit page.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SelriNo.Tests;

/// <summary>School masters, students, paper assignment and the student's online exam.</summary>
public class SchoolTests
{
    /// <summary>
    /// Folder prefix of the staff master pages; page names are appended to it.
    /// </summary>
    private const string Master = "Navigation/SchoolMaster/";
    private const string Registration = "Navigation/SchoolRegistration/StudentRegistrationInfo.aspx";
    private const string Exam = "Navigation/Onlineexamination/";

    /// <summary>
    /// Posts the object under the parameter name "obj" and requires the "Save Done" message.
    /// Callers use the returned MessageID as the new record's id, for example the class id passed
    /// on to sections.
    /// </summary>
    private static async Task<int> SaveAsync(Site site, string page, object obj)
    {
        var message = await site.CallAsync(Master + page, "Save", new { obj });
        Assert.Equal("Save Done", message.GetProperty("MessageName").GetString());
        return message.GetProperty("MessageID").GetInt32();
    }

    /// <summary>
    /// Projects one string field from each array element, keeping the server's order. Some asserts
    /// compare order and others sort first.
    /// </summary>
    private static IEnumerable<string> Names(JsonElement list, string field) => list.EnumerateArray().Select(e => e.GetProperty(field).GetString());

    /// <summary>A class with sections A and B, subjects 1 and 2 mapped to section A, and a paper set of subject 1.</summary>
    private static async Task<(int Class, int SectionA, int SectionB, int Subject, int PaperSet)> SchoolAsync(Site site, string code)
    {
        // The code makes every name unique per test. For example, "SM1" gives class "Class SM1",
        // subjects "SM1-1" and "SM1-2", and paper set "SM1-P".
        var cls = await SaveAsync(site, "SchoolClassDetail.aspx", new { ClassID = 0, ClassCode = code, ClassName = "Class " + code, Active = true });
        var a = await SaveAsync(site, "SchoolClassSectionDetail.aspx", new { ClassSectionID = 0, ClassID = cls, SectionCode = "A", SectionName = "Section A", Active = true });
        var b = await SaveAsync(site, "SchoolClassSectionDetail.aspx", new { ClassSectionID = 0, ClassID = cls, SectionCode = "B", SectionName = "Section B", Active = true });
        var s1 = await SaveAsync(site, "SchoolSubjectDetail.aspx", new { SubjectID = 0, SubjectCode = code + "-1", SubjectName = "Maths " + code, Active = true });
        var s2 = await SaveAsync(site, "SchoolSubjectDetail.aspx", new { SubjectID = 0, SubjectCode = code + "-2", SubjectName = "Science " + code, Active = true });
        // Both subjects are mapped only to section A, so section B has no subjects.
        foreach (var s in new[] { s1, s2 })
            await SaveAsync(site, "SchoolClassSubjectDetail.aspx", new { ClassSubjectID = 0, ClassID = cls, ClassSectionID = a, SubjectID = s, Active = true });
        // The paper set belongs to subject 1 in section A. The exam test later offers it to
        // students of that section.
        var set = await SaveAsync(site, "SchoolPaperSetDetail.aspx", new { PaperSetID = 0, ClassID = cls, ClassSectionID = a, SubjectID = s1, PaperSetCode = code + "-P", PaperSetName = "Paper " + code, Active = true });
        return (cls, a, b, s1, set);
    }

    /// <summary>Registers a student in the given section and finds its id through the autocomplete.</summary>
    private static async Task<int> RegisterAsync(Site site, string name, int cls, int section)
    {
        // The password "pw-" plus the name is what the student sign-in and the stored-password
        // check use later.
        var saved = await site.CallAsync(Registration, "Save", new { obj = new { StudentID = 0, StudentFName = name, StudentLName = "Pupil", Username = name, Password = "pw-" + name, EmailID = name + "@school", ClassID = cls, SectionID = section, Active = true } });
        Assert.Equal("Save Done", saved.GetProperty("MessageName").GetString());
        // Type "0" makes SearchStudent return plain strings. The test needs exactly one match, and
        // the text after its last hyphen is parsed as the student id.
        var found = Assert.Single((await site.CallAsync(Registration, "SearchStudent", new { StudentDetail = name, Type = "0" })).EnumerateArray());
        return int.Parse(found.GetString()!.Split('-')[^1]);
    }

    [Fact]
    public async Task ClassesSectionsSubjectsAndPaperSetsAreSavedListedAndCheckedForDuplicates()
    {
        Db.CreateUser("school.masters");
        using var site = await Site.SignedInAsync("school.masters");
        // OpenAsync resolves a menu entry to its URL; the query string is dropped before
        // comparing.
        Assert.Equal("Navigation/SchoolMaster/SchoolClassDetail.aspx", (await site.OpenAsync("School Class")).Split('?')[0]);
        var (cls, a, b, subject, set) = await SchoolAsync(site, "SM1");

        Assert.Contains("SM1", Names(await site.CallAsync(Master + "SchoolClassDetail.aspx", "GetClassDetail"), "ClassCode"));
        Assert.Equal("Class SM1", (await site.CallAsync(Master + "SchoolClassDetail.aspx", "GetClassByID", new { ID = cls })).GetProperty("ClassName").GetString());
        // Sections come back in A, B order for the class given as ID.
        Assert.Equal(new[] { "A", "B" }, Names(await site.CallAsync(Master + "SchoolClassSectionDetail.aspx", "GetSectionDetail", new { ID = cls }), "SectionCode"));
        Assert.Equal("Maths SM1", (await site.CallAsync(Master + "SchoolSubjectDetail.aspx", "GetSubjectByID", new { ID = subject })).GetProperty("SubjectName").GetString());
        // This method on the class-subject page lists mappings of every class, so the list is
        // filtered to this class. It is then sorted before comparing.
        var mapped = (await site.CallAsync(Master + "SchoolClassSubjectDetail.aspx", "GetPaperSetDetail")).EnumerateArray().Where(m => m.GetProperty("ClassID").GetInt32() == cls);
        Assert.Equal(new[] { "Section A Maths SM1", "Section A Science SM1" }, mapped.Select(m => m.GetProperty("SectionName").GetString() + " " + m.GetProperty("SubjectName").GetString()).Order());
        // The subject combo for class and section A has two entries, one for each mapped subject.
        Assert.Equal(2, (await site.CallAsync(Master + "SchoolPaperSetDetail.aspx", "BindComboBox", new { BindFor = "ddlsubject", ClassID = cls, SectionID = a })).GetArrayLength());
        var paper = await site.CallAsync(Master + "SchoolPaperSetDetail.aspx", "GetSectionDetailByID", new { ID = set });
        Assert.Equal(("SM1-P", "Maths SM1", a), (paper.GetProperty("PaperSetCode").GetString(), paper.GetProperty("SubjectName").GetString(), paper.GetProperty("ClassSectionID").GetInt32()));

        // CodeExist answers "OK" when the code is taken and "" when it is free.
        Assert.Equal("OK", (await site.CallAsync(Master + "SchoolClassDetail.aspx", "CodeExist", new { Code = "SM1" })).GetString());
        Assert.Equal("", (await site.CallAsync(Master + "SchoolClassDetail.aspx", "CodeExist", new { Code = "SM1-none" })).GetString());
        // Section codes are checked within the class given as ID.
        Assert.Equal("OK", (await site.CallAsync(Master + "SchoolClassSectionDetail.aspx", "CodeExist", new { Code = "B", ID = cls })).GetString());
        Assert.Equal("OK", (await site.CallAsync(Master + "SchoolSubjectDetail.aspx", "CodeExist", new { Code = "SM1-2" })).GetString());
        // A class-subject mapping is a duplicate when the same class, section and subject triple
        // exists.
        Assert.Equal("OK", (await site.CallAsync(Master + "SchoolClassSubjectDetail.aspx", "CodeExist", new { ClassID = cls, SectionID = a, SubjectID = subject })).GetString());
        Assert.Equal("OK", (await site.CallAsync(Master + "SchoolPaperSetDetail.aspx", "CodeExist", new { Code = "SM1-P", ClassID = cls, SectionID = a, SubjectID = subject })).GetString());

        // Deleting section B answers "1". B then leaves the list, and its code counts as free
        // again.
        Assert.Equal("1", (await site.CallAsync(Master + "SchoolClassSectionDetail.aspx", "DeleteDetailListByID", new { ID = b })).GetString());
        Assert.Equal(new[] { "A" }, Names(await site.CallAsync(Master + "SchoolClassSectionDetail.aspx", "GetSectionDetail", new { ID = cls }), "SectionCode"));
        Assert.Equal("", (await site.CallAsync(Master + "SchoolClassSectionDetail.aspx", "CodeExist", new { Code = "B", ID = cls })).GetString());

        // The results of these two deletes are not checked. Afterwards, both codes are still
        // listed.
        await site.CallAsync(Master + "SchoolSubjectDetail.aspx", "DeleteSubjectByID", new { ID = subject });
        await site.CallAsync(Master + "SchoolClassDetail.aspx", "DeleteClassByID", new { ID = cls });
        Assert.Contains("SM1-1", Names(await site.CallAsync(Master + "SchoolSubjectDetail.aspx", "GetSubjectDetail"), "SubjectCode"));
        Assert.Contains("SM1", Names(await site.CallAsync(Master + "SchoolClassDetail.aspx", "GetClassDetail"), "ClassCode"));
    }

    [Fact]
    public async Task QuestionsOfAPaperSetAreListedAndTheExcelReadIsNotCalled()
    {
        Db.CreateUser("school.questions");
        using var site = await Site.SignedInAsync("school.questions");
        var (_, _, _, _, set) = await SchoolAsync(site, "SQ1");
        // The second question is marked Deleted, so only the first appears in the question list.
        Db.Scalar("insert into OnlineExam_QuestionPaper (PaperSetID, OrderNo, Question, Option1, Option2, Answer, Deleted) values (@s, 1, 'Two and two?', '3', '4', 'B', false), (@s, 2, 'Gone?', 'x', 'y', 'A', true)", ("s", set));
        // The paper-set combo lists set names under HeadName.
        Assert.Contains("Paper SQ1", Names(await site.CallAsync(Master + "SchoolQuestionuploadDetail.aspx", "BindComboBox", new { BindFor = "ddlpaperset" }), "HeadName"));
        Assert.Equal(new[] { "Two and two?" }, Names(await site.CallAsync(Master + "SchoolQuestionuploadDetail.aspx", "GetQuestionDetail", new { SetID = set }), "Question"));
    }

    [Fact]
    public async Task StudentIsRegisteredFoundAndMovedToAnotherSection()
    {
        Db.CreateUser("school.students");
        using var site = await Site.SignedInAsync("school.students");
        var (cls, a, b, _, _) = await SchoolAsync(site, "SS1");
        var student = await RegisterAsync(site, "ssone", cls, a);
        // The just-registered email is reported as existing.
        Assert.Equal("OK", (await site.CallAsync(Registration, "CheckEmailExist", new { Email = "ssone@school" })).GetString());
        // Dates are sent as dd/MM/yyyy. A range of today to today finds the student registered
        // moments ago.
        var today = DateTime.Today.ToString("dd/MM/yyyy");
        var found = Assert.Single((await site.CallAsync(Registration, "GetAdvanceStudentDetail", new { FromDate = today, ToDate = today, StudentFilter = "ssone" })).EnumerateArray());
        Assert.Equal(student, found.GetProperty("StudentID").GetInt32());
        var opened = await site.CallAsync(Registration, "GetStudentByID", new { ID = student });
        // GetStudentByID sends the password back as "" rather than the stored value.
        Assert.Equal((a, "ssone", ""), (opened.GetProperty("SectionID").GetInt32(), opened.GetProperty("Username").GetString(), opened.GetProperty("Password").GetString()));
        // Saves with an empty password and no class or section. The check below shows the stored
        // password stays "pw-ssone", so a blank password leaves it unchanged.
        var modified = new { StudentID = student, StudentFName = "ssone", StudentLName = "Pupil", Username = "ssone", Password = "", EmailID = "ssone@school", Active = true };
        Assert.Equal("Save Done", (await site.CallAsync(Registration, "Save", new { obj = modified })).GetProperty("MessageName").GetString());
        Assert.Equal("pw-ssone", Db.Scalar("select Password from OnlineExam_StudentDetail where StudentID = @s", ("s", student)));

        const string Record = "Navigation/SchoolRegistration/StudentRecordDetail.aspx";
        // Moves the student to section B. It reuses the StudentRecordID that GetStudentByID
        // returned, so the existing record is updated.
        var move = new { StudentID = student, StudentRecordID = opened.GetProperty("StudentRecordID").GetInt32(), ClassID = cls, SectionID = b, PromotionType = "Move", Active = true };
        Assert.Equal("Save Done", (await site.CallAsync(Record, "Save", new { obj = move })).GetProperty("MessageName").GetString());
        var listed = Assert.Single((await site.CallAsync(Record, "GetStudentRecordDetail", new { FromDate = today, ToDate = today, StudentFilter = "ssone" })).EnumerateArray());
        Assert.Equal("Section B", listed.GetProperty("SectionName").GetString());
        var record = await site.CallAsync(Record, "GetStudentByID", new { ID = student });
        // The record page now reads section B and still blanks the password.
        Assert.Equal((b, ""), (record.GetProperty("SectionID").GetInt32(), record.GetProperty("Password").GetString()));
    }

    [Fact]
    public async Task PaperIsAssignedOnceUntilTheAssignmentIsDeleted()
    {
        Db.CreateUser("school.assign");
        using var site = await Site.SignedInAsync("school.assign");
        var (cls, a, _, _, set) = await SchoolAsync(site, "SA1");
        var student = await RegisterAsync(site, "saone", cls, a);
        const string Page = Master + "SchoolAssignPaperDetail.aspx";
        // With SID 0, the student combo lists students as first and last name.
        Assert.Contains("saone Pupil", Names(await site.CallAsync(Page, "BindComboBox", new { BindFor = "ddlstudent", SID = 0 }), "HeadName"));
        // For a student, the paper combo starts with "Choose". Then each set appears as subject
        // name, " - ", set code and set name.
        Assert.Equal(new[] { "Choose", "Maths SA1 - SA1-P Paper SA1" }, Names(await site.CallAsync(Page, "BindComboBox", new { BindFor = "ddlpaperset", SID = student }), "HeadName"));
        Assert.Equal("", (await site.CallAsync(Page, "CodeExist", new { StudentID = student, PaperSetID = set })).GetString());
        // Assigns 1 hour 15 minutes 0 seconds. GetAssignPaperByID reads this back as "1:15:0",
        // with ExamDetail false.
        var assign = await SaveAsync(site, "SchoolAssignPaperDetail.aspx", new { SetAssignID = 0, StudentID = student, PaperSetID = set, ExamHour = 1, ExamMinutes = 15, ExamSecond = 0, Active = true });
        Assert.Equal("OK", (await site.CallAsync(Page, "CodeExist", new { StudentID = student, PaperSetID = set })).GetString());
        var opened = await site.CallAsync(Page, "GetAssignPaperByID", new { ID = assign });
        Assert.Equal(("saone Pupil", "1:15:0", false), (opened.GetProperty("StudentName").GetString(), opened.GetProperty("PaperTiming").GetString(), opened.GetProperty("ExamDetail").GetBoolean()));
        // Deleting the assignment answers "1" and frees the student and set pair, so the paper can
        // be assigned again.
        Assert.Equal("1", (await site.CallAsync(Page, "DeleteDetailListByID", new { ID = assign })).GetString());
        Assert.Equal("", (await site.CallAsync(Page, "CodeExist", new { StudentID = student, PaperSetID = set })).GetString());
    }

    [Fact]
    public async Task StudentSignsInTakesTheAssignedPaperAndSubmitsIt()
    {
        Db.CreateUser("school.exam");
        int student, set;
        // The admin session is disposed before the student signs in. Only the set and student ids
        // are carried out of the block.
        using (var admin = await Site.SignedInAsync("school.exam"))
        {
            var school = await SchoolAsync(admin, "SE1");
            set = school.PaperSet;
            student = await RegisterAsync(admin, "seone", school.Class, school.SectionA);
            await SaveAsync(admin, "SchoolAssignPaperDetail.aspx", new { SetAssignID = 0, StudentID = student, PaperSetID = set, ExamHour = 0, ExamMinutes = 30, ExamSecond = 0, Active = true });
        }
        // Three questions with answers A, B and A are inserted directly for the assigned set.
        Db.Scalar("insert into OnlineExam_QuestionPaper (PaperSetID, OrderNo, Question, Option1, Option2, Answer) values (@s, 1, 'Q one', 'a', 'b', 'A'), (@s, 2, 'Q two', 'a', 'b', 'B'), (@s, 3, 'Q three', 'a', 'b', 'A')", ("s", set));

        using var site = new Site();
        var landing = await site.GetAsync("StudentRegistration.aspx");
        // PostBackAsync replays the landing page's form with the student-login button pressed,
        // which leads to StudentLogin.aspx.
        var login = await site.PostBackAsync("StudentRegistration.aspx", await landing.Content.ReadAsStringAsync(), new Dictionary<string, string> { ["btnstudentlogin"] = "Student Login" });
        Assert.EndsWith("/StudentLogin.aspx", login.RequestMessage!.RequestUri!.AbsolutePath);
        var form = await login.Content.ReadAsStringAsync();
        // A wrong password keeps the login page and shows its error text. Until a correct sign-in,
        // the exam method answers Forbidden.
        var wrong = await site.PostBackAsync("StudentLogin.aspx", form, new Dictionary<string, string> { ["txtuserid"] = "seone", ["txtpass"] = "wrong", ["Btnlogin"] = "Login" });
        Assert.Contains("Invaild User ID!!", await wrong.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Forbidden, (await site.CallRawAsync(Exam + "ExamPaperSelection.aspx", "SetExamPaperSelection")).StatusCode);
        // The same login form is posted again with the right password, which lands on the paper
        // selection page.
        var signedIn = await site.PostBackAsync("StudentLogin.aspx", form, new Dictionary<string, string> { ["txtuserid"] = "seone", ["txtpass"] = "pw-seone", ["Btnlogin"] = "Login" });
        Assert.EndsWith("/Navigation/Onlineexamination/ExamPaperSelection.aspx", signedIn.RequestMessage!.RequestUri!.AbsolutePath);

        // Both subjects of the student's class and section are listed, though only one has a
        // paper.
        Assert.Equal(new[] { "Maths SE1", "Science SE1" }, Names(await site.CallAsync(Exam + "ExamPaperSelection.aspx", "GetAllSujectDetail"), "SubjectName").Order());
        // Exactly one assigned paper is offered, with the 30 minutes set at assignment.
        var paper = Assert.Single((await site.CallAsync(Exam + "ExamPaperSelection.aspx", "SetExamPaperSelection")).EnumerateArray());
        Assert.Equal((set, 30), (paper.GetProperty("PaperSetID").GetInt32(), paper.GetProperty("ExamMinutes").GetInt32()));
        // The returned URL starts with a slash, which is trimmed to keep it relative. The
        // instruction page embeds the set id as a value.
        var instructions = (await site.CallAsync(Exam + "ExamPaperSelection.aspx", "StartExamPaper", new { ID = set })).GetString();
        Assert.Contains($"value=\"{set}\"", await site.GetTextAsync(instructions!.TrimStart('/')));
        // The instruction page's StartExamPaper answers the live exam page's URL.
        var live = (await site.CallAsync(Exam + "ExamPaperInstruction.aspx", "StartExamPaper", new { ID = set })).GetString()!.TrimStart('/');
        Assert.Equal(Exam + "StudentLiveExam.aspx", live);
        // Loads the live page before calling its methods.
        await site.GetAsync(live);
        // TimerDetail answers the exam end as six asterisk-separated fields: a three-letter month,
        // a four-digit year, a two-digit day, then three numbers. The same string is written back
        // to StartDetail later.
        var end = (await site.CallAsync(live, "TimerDetail")).GetString();
        Assert.Matches(new Regex(@"^[A-Z][a-z]{2}\*\d{4}\*\d{2}\*\d+\*\d+\*\d+$"), end);
        Assert.Equal("Paper SE1", (await site.CallAsync(live, "GetStudentInformation")).GetProperty("PaperSetName").GetString());
        Assert.Equal(3, (await site.CallAsync(live, "GetLiveQuestion")).GetArrayLength());

        // Questions 1 and 2 are both answered A. GetCurrentQuestionID reads "1" before the first
        // answer and "2" after it.
        foreach (var (sno, answer) in new[] { (1, "A"), (2, "A") })
        {
            Assert.Equal(sno.ToString(), (await site.CallAsync(live, "GetCurrentQuestionID")).GetString());
            // GetOneQuestion answers an array; its first element carries the QID that
            // SaveAnswerDetail needs.
            var question = (await site.CallAsync(live, "GetOneQuestion", new { Sno = sno }))[0];
            await site.CallAsync(live, "SaveAnswerDetail", new { QID = question.GetProperty("QID").GetInt32(), ONo = sno, Answer = answer, Status = "Answered" });
        }
        Assert.Equal("A", (await site.CallAsync(live, "GetOneQuestion", new { Sno = 2 }))[0].GetProperty("UserAnswer").GetString());
        // After waiting more than a second, the exam is started again from the instruction page.
        // TimerDetail must still give the same end, so restarting does not reset the timer.
        await Task.Delay(1100);
        await site.CallAsync(Exam + "ExamPaperInstruction.aspx", "StartExamPaper", new { ID = set });
        Assert.Equal(end, (await site.CallAsync(live, "TimerDetail")).GetString());
        // Three answer-sheet rows exist, though only two answers were given, matching the three
        // questions of the set.
        Assert.Equal(3L, Db.Scalar("select count(*) from OnlineExam_StudentAnswerSheet where StudentID = @s", ("s", student)));
        var third = (await site.CallAsync(live, "GetOneQuestion", new { Sno = 3 }))[0].GetProperty("QID").GetInt32();
        // Writing a StartDetail value in the timer's format but in the past makes the next
        // SaveAnswerDetail answer "Exam Over". The line after restores the real end value.
        Db.Scalar("update OnlineExam_PaperAssignDetail set StartDetail = 'Jan*2020*01*10*0*0' where StudentID = @s", ("s", student));
        Assert.Equal("Exam Over", (await site.CallAsync(live, "SaveAnswerDetail", new { QID = third, ONo = 3, Answer = "A", Status = "Answered" })).GetString());
        Db.Scalar("update OnlineExam_PaperAssignDetail set StartDetail = @e where StudentID = @s", ("e", end), ("s", student));

        // Visiting the submit page comes before the summary, which counts two answered and one
        // unanswered, as strings.
        await site.GetAsync(Exam + "ExamPaperSubmit.aspx");
        var summary = (await site.CallAsync(Exam + "ExamPaperSubmit.aspx", "GetQuestionAnsweDetail")).EnumerateArray()
            .ToDictionary(s => s.GetProperty("Status").GetString(), s => s.GetProperty("NoQuestion").GetString());
        Assert.Equal(new Dictionary<string, string> { ["Answered"] = "2", ["Not Answered"] = "1" }, summary);
        // Once the submit page has been visited, saving answers "Exam Over" even with the real end
        // restored. The paper is then no longer offered.
        Assert.Equal("Exam Over", (await site.CallAsync(live, "SaveAnswerDetail", new { QID = third, ONo = 3, Answer = "A", Status = "Answered" })).GetString());
        Assert.Equal(0, (await site.CallAsync(Exam + "ExamPaperSelection.aspx", "SetExamPaperSelection")).GetArrayLength());
    }

    [Fact]
    public async Task PracticeExamShowsItsFixedQuestionsAgainstAnHourTimer()
    {
        // Appends a practice question with the next OrderNo, or 1 when the table is empty, and
        // returns it for use as the Sno.
        var order = (int)Db.Scalar("insert into exam_Question (OrderNo, Question, Option1, Option2, Answer) select coalesce(max(OrderNo), 0) + 1, 'Practice?', 'yes', 'no', 'A' from exam_Question returning OrderNo");
        using var site = new Site();
        await site.GetAsync("OnlineExam/liveexam.aspx");
        // The practice timer's end has the same asterisk format. Its second field is the current
        // year and its fourth lies between 1 and 24.
        var end = (await site.CallAsync("OnlineExam/liveexam.aspx", "TimerDetail")).GetString()!.Split('*');
        Assert.Equal(DateTime.Now.ToString("yyyy"), end[1]);
        Assert.InRange(int.Parse(end[3]), 1, 24);
        Assert.Contains("Practice?", Names(await site.CallAsync("OnlineExam/liveexam.aspx", "GetLiveQuestion"), "Question"));
        // The practice page's Sno matches a question's OrderNo.
        Assert.Equal("Practice?", (await site.CallAsync("OnlineExam/liveexam.aspx", "GetOneQuestion", new { Sno = order }))[0].GetProperty("Question").GetString());
    }

    [Fact]
    public async Task SchoolPagesRefuseCallersWithoutASession()
    {
        // Calls from a Site with no sign-in are refused with Forbidden. The student page's body
        // begins with a path to the registration page with logout in its query.
        using var site = new Site();
        var staff = await site.CallRawAsync(Master + "SchoolClassDetail.aspx", "GetClassDetail");
        Assert.Equal(HttpStatusCode.Forbidden, staff.StatusCode);
        var student = await site.CallRawAsync(Exam + "StudentLiveExam.aspx", "GetLiveQuestion");
        Assert.Equal(HttpStatusCode.Forbidden, student.StatusCode);
        Assert.StartsWith("/StudentRegistration.aspx?logout", await student.Content.ReadAsStringAsync());
    }
}
