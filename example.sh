#!/bin/bash
# 例の起動：./example.sh Execute | EOSFile_Move <ExecType> | JFTFile_Move <ExecType> | JFTFileInfo
# run/work（setting.ini）と run/Script、run/Data（スタンドインのデータベース：初回にスキーマと例のデータを読み込む）、
# 127.0.0.1 の共有フォルダを作り、Mono でジョブを実行する。最初からやり直すには run/ を消す。
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all LANG=ja_JP.SJIS DOTNET_CLI_UI_LANGUAGE=en PATH="$PWD/stubs:$PATH"
lib=src/test_for_JCA/TRIAL.WELLATRA.ClassLibrary.EOSFileOutput
bin=$lib/Example/bin/Debug/net48
dotnet build -nologo -v q $lib/Example/Example.csproj >/dev/null
mkdir -p /127.0.0.1/EOS/Output /127.0.0.1/EOS/Backup /127.0.0.1/JFT/Output /127.0.0.1/JFT/Send run/work
cp $bin/setting.ini $bin/trialfileinfo.template run/work/
rm -rf run/Script && cp -r $lib/Script run/Script
if [ ! -d run/Data ]; then
	for db in dbOrder_TM TrialMaster_JCASV2 WebEOS_EDISV; do sqlcmd -S run/Data -d $db -i run/Script/$db.sql; done
	sqlcmd -S run/Data -i $lib/Example/SampleData.sql
fi
cd run/work && mono ../../$bin/Example.exe "$@"
