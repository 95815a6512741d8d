/*
 * Holds survey definitions and answers. Survey.LoadJson parses a JSON text asset with MiniJSON
 * into a title and QuestionOption entries, each with an ID, its text and answer choices.
 * SurveyResult groups QuestionResult entries that pair a question with one answer.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Zalnorel.Backgammon.ReviewSystem
{
    public class SurveyResult
    {
        public string Title { get; set; }
        public List<QuestionResult> QuestionResults = new List<QuestionResult>();
    }
    public class QuestionResult
    {
        public int ID { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }
    public class Survey
    {

        public string Title { get; set; }
        public List<QuestionOption> questions = new List<QuestionOption>();


        public void LoadJson(TextAsset testJson)
        {
            // Expects {"survey":{"title":..., "questions":[{"id":..., "question":...,
            // "answers":[...]}]}}. A missing key or a value of another type makes a lookup or cast
            // throw.
            var results = Json.Deserialize(testJson.text) as Dictionary<string, object>;
            var surveyContent = (Dictionary<string, object>)results["survey"];
            var questionContent = (List<object>)surveyContent["questions"];

            Title = (string)surveyContent["title"];

            foreach (Dictionary<string, object> question in questionContent)
            {
                // The id is unboxed as long before narrowing to int, so a boxed value of any other
                // numeric type throws here.
                var id = (long)question["id"];
                var questionText = (string)question["question"];
                List<string> answerOptions = new List<string>();

                foreach (object o in (List<object>)question["answers"])
                {
                    answerOptions.Add((string)o);
                }

                // Questions are appended, so loading twice keeps the first file's questions ahead
                // of the second's, while Title is replaced.
                questions.Add(new QuestionOption
                {
                    ID = (int)id,
                    Question = questionText,
                    Options = answerOptions
                });
            }

        }


    }

    public class QuestionOption
    {
        public int ID { get; set; }
        public string Question { get; set; }
        public List<string> Options { get; set; }
    }
} 
