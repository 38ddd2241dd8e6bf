#!/usr/bin/env bash
# Starts the site with start.sh, checks its pages and uploads over HTTP, and stops it.
cd "$(dirname "$0")"
setsid ./start.sh &
site=$!
trap 'kill -- -$site' EXIT
u=http://127.0.0.1:8080
for i in $(seq 300); do curl -sf -o /dev/null $u/Home/About && break; kill -0 $site || exit 1; sleep 1; done
pass=0 fail=0
check() {
    if [[ $3 == *$2* ]]; then ((pass++)); else ((fail++)); echo "FAIL $1: $3"; fi
}
post() { curl -s --data-urlencode "ImageData=$1" $u/Upload/ImageAct; }

png=iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==
saved() { curl -s $u$(sed 's/.*"Url":"\([^"]*\)".*/\1/' <<< "$1") | head -c 4; }
r=$(post data:image/png\;base64,$png)
check upload '"Msg":"图片上传成功！1KB"' "$r"
check 'saved image' PNG "$(saved "$r")"
check 'declared type' GIF "$(saved "$(post data:image/gif\;base64,$png)")"
check 'no image' '"Msg":"请选择要上传的JPG/PNG图片！"' "$(post '')"
check 'other type' '"Msg":"仅支持JPG/PNG/GIF类型图片文件！"' "$(post 'data:text/plain;base64,aGk=')"
check 'not an image' '"Msg":"仅支持JPG/PNG/GIF类型图片文件！"' "$(post 'data:image/png;base64,AAAA')"
check 'cut base64' '"Msg":"仅支持JPG/PNG/GIF类型图片文件！"' "$(post 'data:image/png;base64,iVBOR')"
d=src/UpdLoadDemo/Uploads/$(date +%Y%m)
mv $d $d.bak && touch $d
check 'save fails' 'An error occurred while processing your request.' "$(post data:image/png\;base64,$png)"
rm $d && mv $d.bak $d
check 'home page' '<input type="file"*/Upload/ImageAct' "$(curl -s $u/)"
check about 'Your application description page.' "$(curl -s $u/Home/About)"
check contact 'Your contact page.' "$(curl -s $u/Home/Contact)"

echo "$pass passed, $fail failed"
((fail == 0))
